/*
 * Easing curves that map a progress value, normally 0 to 1, onto the span from start to end. Each
 * curve reshapes the progress and hands it to Linear, which also extrapolates outside 0 to 1
 * because nothing clamps it. GetEasingFunction turns an Ease value into the matching delegate and
 * falls back to Linear.
 */
using System;

namespace Assets.Scripts.Utils
{
    public static class EasingFunction
    {
        public enum Ease
        {
            Linear,
            EaseInSine,
            EaseOutSine,
            EaseOutQuint,
            EaseInOutQuint
        }

        public delegate float Function(float start, float end, float value);

        public static float Linear(float start, float end, float value)
        {
            return start + (end - start) * value;
        }

        public static float EaseInSine(float start, float end, float value)
        {
            return Linear(start, end, 1f - (float) Math.Cos(value * Math.PI / 2));
        }

        public static float EaseOutSine(float start, float end, float value)
        {
            return Linear(start, end, (float) Math.Sin(value * Math.PI / 2));
        }

        public static float EaseOutQuint(float start, float end, float value)
        {
            // Fast start, slow finish: at value 0.5, 1 − 0.5^5 = 0.96875, so about 97% of the way
            // is covered halfway through.
            return Linear(start, end, 1f - (float) Math.Pow(1f - value, 5));
        }

        public static float EaseInOutQuint(float start, float end, float value)
        {
            // The halves meet at 0.5: 16 × 0.5^5 = 0.5 and 1 − 1^5 / 2 = 0.5, so the curve has no
            // jump.
            var t = value < 0.5f ? 16f * (float) Math.Pow(value, 5) : 1f - (float) Math.Pow(2f - 2f * value, 5) / 2f;
            return Linear(start, end, t);
        }

        public static Function GetEasingFunction(Ease ease)
        {
            switch (ease)
            {
                case Ease.EaseInSine: return EaseInSine;
                case Ease.EaseOutSine: return EaseOutSine;
                case Ease.EaseOutQuint: return EaseOutQuint;
                case Ease.EaseInOutQuint: return EaseInOutQuint;
                default: return Linear;
            }
        }
    }
}
