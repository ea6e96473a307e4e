/*
 * Clamps any comparable value to min..max; Clamp(5, 1, 3) returns 3, and a value below min returns
 * min first.
 */
using System;

namespace Assets.Scripts.Utils
{
	public class MathUtils
	{
		public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0) return min;
			else if (value.CompareTo(max) > 0) return max;
			else return value;
		}
	}
}
