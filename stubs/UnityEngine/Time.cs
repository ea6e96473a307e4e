// Stand-in for UnityEngine's Time (engine API, own code): advanced by a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledTimeValue;
        internal static double fixedTimeValue;
        static float delta;
        static float timeScaleValue = 1f;

        public static float time
        {
            get { return (float)timeValue; }
        }

        public static float deltaTime
        {
            get { return delta; }
        }

        /// <summary>
        /// Counts only the frame times passed to Advance, where Unity reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTimeValue; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static int frameCount;

        internal static void Advance(float frameTime)
        {
            frameCount++;
            delta = frameTime * timeScaleValue;
            timeValue += delta;
            unscaledTimeValue += frameTime;
        }

        internal static void ResetTime()
        {
            timeValue = unscaledTimeValue = fixedTimeValue = 0d;
            delta = 0f;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
