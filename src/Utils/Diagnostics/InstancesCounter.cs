/*
 * Keeps static per-type counters of live objects. MarkAdd increments the counter for the object's
 * type name and MarkDispose decrements it. PrintInfo reports every type whose count is not zero as
 * an error, which shows objects that were added but never disposed, or disposed twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics
{
	/// <summary>
	/// Remove reference after using
	/// </summary>
	public class InstancesCounter
	{
		static readonly Dictionary<string, int> instancesCount = new Dictionary<string, int>();
		
		public static void PrintInfo()
		{
			foreach (var kvp in instancesCount)
			{
				if (kvp.Value != 0)
					Debug.LogErrorFormat("class {0} count {1}", kvp.Key, kvp.Value);
			}
		}

		public static void MarkAdd(object obj)
		{
			// Keys on the short type name, so classes with the same name in different namespaces
			// share one counter.
			var key = obj.GetType().Name;
			if (instancesCount.ContainsKey(key))
				instancesCount[key]++;
			else
				instancesCount[key] = 1;
		}

		public static void MarkDispose(object obj)
		{
			var key = obj.GetType().Name;
			if (instancesCount.ContainsKey(key))
				instancesCount[key]--;
			else
				Debug.LogError("Entry not found " + key);
		}
	}
}
