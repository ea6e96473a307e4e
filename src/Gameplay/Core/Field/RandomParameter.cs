/*
 * Samples an AnimationCurve into a table of evenly spaced points across the curve's time range and
 * returns entries with optional uniform jitter. InitScale must run before GetValue whenever the
 * curve has keys. The static Choose method picks an item at random with probability proportional
 * to its weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field {
	[Serializable]
	public class RandomParameter {
		public AnimationCurve curve;
		public float dispersion;

		private float[] values;
		
		public bool Empty {
			get {
				return curve.length == 0;
			}
		}
 
		/// <summary>
		/// Example: weights 1 and 3 give a sum of 4. A roll in [0,1) returns the first item and a
		/// larger roll returns the second. Last covers a roll that never drops below zero, such as
		/// one equal to the sum.
		/// </summary>
		public static T Choose<T>( IList<T> items, Func<T, float> wheight ) {
			int count = items.Count;
			float[] tileWeights = new float[count];
			float summ = items.Select((t,i) => { return tileWeights[i] = wheight(t);}).Sum();
 
			float remainingWeight = UnityEngine.Random.Range(0, summ); 
			for( int i = 0; i < count; i++ ) {
				remainingWeight -= tileWeights[i];
				if(remainingWeight < 0) {
					return items[i];
				}
			}

			return items.Last();
		}

		public void InitScale(int length) {
			values = new float[length + 1];
			CalcValues();
		}
				
		public float GetValue(int param) {
			if(Empty) {
				return 0;
			}

			// Parameters outside the table are clamped to its first or last entry.
			var value = values[Mathf.Clamp(param, 0, values.Length - 1)];
			if (dispersion > Mathf.Epsilon) {
				return UnityEngine.Random.Range(value - dispersion, value + dispersion);
			}
			return value;
		}

		private void CalcValues() {
			var min = curve.length > 0 ? curve[0].time : 0;
			var max = curve.length > 0 ? curve[curve.length - 1].time - min : 0;

			for (int i = 0; i < values.Length; i++) {
				// Example: InitScale(4) makes 5 entries at 0, 1/4, 1/2, 3/4 and all of the way
				// from the first key time to the last.
				values[i] = curve.Evaluate(min + max * i / (values.Length - 1));
			}
		}
	}	
}
