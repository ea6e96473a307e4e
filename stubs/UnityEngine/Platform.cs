// Stand-in for UnityEngine's Application, Screen, SystemInfo, QualitySettings, Debug, Gizmos and GUIUtility (engine API, own code).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        English = 10,
        German = 15
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback logCallback;

        /// <summary>
        /// Fixed at LinuxPlayer here, as are version, identifier and language, where Unity reports
        /// the running player's own values.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string identifier
        {
            get { return "com.example.tilematch"; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static string dataPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); }
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        internal static void SendLog(string message, string stackTrace, LogType type)
        {
            logCallback?.Invoke(message, stackTrace, type);
        }

        /// <summary>
        /// Only prints here, where a Unity player quits; OpenURL likewise prints instead of opening
        /// the address.
        /// </summary>
        public static void Quit()
        {
            Console.Out.WriteLine("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("Application.OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920 here, where Unity reports the actual screen or window size.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace)
        {
            // Log callbacks get an empty stack trace here from every call but LogException, where
            // Unity by default passes the caller's trace.
            var prefix = type == LogType.Log ? "" : "[" + type + "] ";
            Console.Out.WriteLine(prefix + message);
            Application.SendLog(message, stackTrace, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString() ?? "Null", "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message?.ToString() ?? "Null", "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString() ?? "Null", "");
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.ToString(), exception.StackTrace ?? "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), "");
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), "");
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), "");
        }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name)
        {
        }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
