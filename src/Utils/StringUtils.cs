/*
 * Checks identifiers and file names against lowercase patterns in which underscores may appear
 * only inside, never first or last.
 */
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace Assets.Scripts.Utils
{
    public class StringUtils
    {
        public static bool ValidateTextId(string textId)
        {
            // A single character passes the first pattern, "a_1" passes the second, and "_a" fails
            // both.
            return Regex.IsMatch(textId, @"^[a-z0-9]+$") ||
                Regex.IsMatch(textId, @"^[a-z0-9]([a-z_0-9]*)[a-z0-9]$");
        }

        public static bool ValidateLocalizationFileName(string fileName)
        {
            return Regex.IsMatch(fileName, @"^[a-z]+$") ||
                Regex.IsMatch(fileName, @"^[a-z]([a-z_]*)[a-z]$");
        }
    }
}
