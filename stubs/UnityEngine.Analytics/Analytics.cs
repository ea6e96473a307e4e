// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): prints each custom event in one line (own code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? ""
                : string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + data + "}");
        }
    }
}
