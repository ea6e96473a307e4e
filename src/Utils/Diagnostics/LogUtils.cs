/*
 * Logs a message wrapped in Unity rich-text bold and colour tags, with one method per colour.
 * Every method goes through Debug.Log, so even LogError reaches log handlers as LogType.Log and is
 * filtered that way in the console view.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics
{
    public class LogUtils
    {
        public static void LogError(string message)
        {
            Debug.Log("<b><color=red>" + message + "</color></b>");
        }

        public static void LogInfo(string message)
        {
            Debug.Log("<b><color=blue>" + message + "</color></b>");
        }

        public static void LogTracePurple(string message)
        {
            Debug.Log("<b><color=purple>" + message + "</color></b>");
        }

        public static void LogTraceGreen(string message)
        {
            Debug.Log("<b><color=green>" + message + "</color></b>");
        }

        public static void LogTraceTeal(string message)
        {
            Debug.Log("<b><color=teal>" + message + "</color></b>");
        }

        public static void LogTraceMaroon(string message)
        {
            Debug.Log("<b><color=maroon>" + message + "</color></b>");
        }
        
        public static void LogTraceGray(string message)
        {
            Debug.Log("<b><color=grey>" + message + "</color></b>");
        }
    }
}
