// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (engine API, own code): fed by the example, one frame per press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        F = 102,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static Touch[] queuedTouches = new Touch[0];
        static Touch[] frameTouches = new Touch[0];

        public static void PressKey(KeyCode key)
        {
            queuedKeys.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            queuedTouches = (Touch[])touches.Clone();
        }

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(queuedKeys);
            queuedKeys.Clear();
            frameTouches = queuedTouches;
            queuedTouches = new Touch[0];
        }

        internal static void ResetInput()
        {
            queuedKeys.Clear();
            frameKeys.Clear();
            queuedTouches = frameTouches = new Touch[0];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static int touchCount
        {
            get { return frameTouches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])frameTouches.Clone(); }
        }
    }
}
