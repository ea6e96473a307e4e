// Stand-in for the Applanga SDK's translation lookup (ApplangaSDK.Unity.Applanga) with no translations to fetch (own code).
using System;
using System.Collections.Generic;

namespace ApplangaSDK.Unity
{
    public static class Applanga
    {
        public static string GetString(string key, string defaultValue, params object[] args)
        {
            if (args == null || args.Length == 0 || defaultValue == null)
            {
                return defaultValue;
            }
            return string.Format(defaultValue, args);
        }

        public static void Update(List<string> groups, List<string> languages, Action<bool> callback)
        {
            callback?.Invoke(true);
        }
    }
}
