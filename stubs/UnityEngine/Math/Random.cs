// Stand-in for UnityEngine's Random (engine API, own code): seedable, fixed seed 0 until InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private const int Steps = 1 << 24;
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // 0 to 1, both included.
        public static float value
        {
            get { return rng.Next(Steps + 1) / (float)Steps; }
        }

        // min included, max excluded; for min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return rng.Next(min, max);
            }
            return min == max ? min : max + 1 + rng.Next(min - max);
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
