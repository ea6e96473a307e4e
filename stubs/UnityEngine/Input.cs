// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (engine API, own code): keys fed by the example, one frame per press; no touches.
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

        public static void PressKey(KeyCode key)
        {
            queuedKeys.Add(key);
        }

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(queuedKeys);
            queuedKeys.Clear();
        }

        internal static void ResetInput()
        {
            queuedKeys.Clear();
            frameKeys.Clear();
        }

        public static bool GetKeyUp(KeyCode key)
        {
            // A PressKey reads here as a release in the next frame, with no held state before it
            // as in Unity.
            return frameKeys.Contains(key);
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }
    }
}
