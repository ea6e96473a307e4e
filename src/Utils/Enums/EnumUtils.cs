/*
 * Generic helpers over enum types. They list and count an enum's values, parse member names with a
 * logged fallback, map raw numbers to defined members, and turn PascalCase member names into
 * spaced sentences. All are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.Scripts.Utils.Enums
{
    public class EnumUtils
    {
        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// On an unknown or null name Enum.Parse throws, so the error is logged and default(T) is
        /// returned, which is the member with value zero.
        /// </summary>
        public static T Parse<T>(string value) where T : struct
        {
            try
            {
                return (T) Enum.Parse(typeof(T), value);
            }
            catch (Exception)
            {
                Debug.LogErrorFormat(ERROR_MSG, value, typeof(T).Name);
            }

            return default(T);
        }
        
        public static T GetValue<T>(int value, T defaultValue) where T : struct
        {
            if (Enum.IsDefined(typeof(T), value))
            {
                // Boxing then unboxing lets a generic T be cast from an int. The IsDefined check
                // sends numbers that match no member to defaultValue.
                return (T)(object) value;
            }
            return defaultValue;
        }

        public static T GetValue<T>(byte value, T defaultValue) where T : struct
        {
            if (Enum.IsDefined(typeof(T), Enum.ToObject(typeof(T), value)))
            {
                return (T) Enum.ToObject(typeof(T), value);
            }
            return defaultValue;
        }

        public static int Count<T>()
        {
            return Enum.GetValues(typeof(T)).Length;
        }
        public static string ConvertIdToSentence<T>(T value) where T : struct
        {
            // Inserts a space at each lowercase-then-uppercase boundary, so MainMenuWindow becomes
            // "Main Menu Window". Runs of capitals and digits stay joined.
            return Regex.Replace(value.ToString(), "([a-z])([A-Z])", "$1 $2");
        }

        const string ERROR_MSG = "Undefined Enum value {0} in {1}";
    }

    public static class EnumExtensions
    {
        public static T Parse<T>(this string value) where T : struct
        {
            return EnumUtils.Parse<T>(value);
        }

        public static string ConvertIdToSentence<T>(this T value) where T : struct
        {
            return EnumUtils.ConvertIdToSentence(value);
        }
    }
}
