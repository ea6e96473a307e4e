// Stand-in for Fabric Answers analytics (Fabric.Answers.Answers): prints each event in one line (own code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    /// <summary>
    /// Each method only writes one line to the Unity log; the Fabric kit sends the event to the
    /// Answers service instead.
    /// </summary>
    public static class Answers
    {
        public static void LogLevelStart(string level)
        {
            Debug.Log("Answers.LogLevelStart level=" + level);
        }

        public static void LogLevelEnd(string level, double score, bool success)
        {
            Debug.Log("Answers.LogLevelEnd level=" + level + " score=" + score.ToString(CultureInfo.InvariantCulture) + " success=" + success);
        }

        public static void LogPurchase(decimal price, string currency, bool success, string itemName, string itemType, string itemId)
        {
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "Answers.LogPurchase item={0} name={1} type={2} price={3} {4} success={5}",
                itemId, itemName, itemType, price, currency, success));
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            var attributes = customAttributes == null ? ""
                : string.Join(", ", customAttributes.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Debug.Log("Answers.LogCustom " + eventName + " {" + attributes + "}");
        }
    }
}
