/*
 * Holds one captured Unity log entry: its message, stack trace and severity.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics.Console
{
    public struct ConsoleLog
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }
}
