// Stand-in for UnityEngine's Mathf (engine API, own code).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public static readonly float Epsilon = float.Epsilon;

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        /// <summary>
        /// Uses System.Math.Sign, not Sign below. A NaN difference throws ArithmeticException here,
        /// and equal values with a negative maxDelta add 0. Unity's MoveTowards uses Mathf.Sign,
        /// which gives -1 and 1 in those cases.
        /// </summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }

        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        // Halves go to the even integer.
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }
    }
}
