/*
 * Animates a displayed integer toward the values assigned to Value. Each change becomes a
 * DeltaValue that eases only its own difference over easeTime milliseconds on a timer. Every step
 * adds the increment since its last step to currentValue, so overlapping changes add up. The
 * changed callback gets the current value and whether any animation is still running. Reset, also
 * called from OnDisable, disposes the timers and sets the value back to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using static Assets.Scripts.Utils.EasingFunction;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.UI
{
	public class IntEasingEffect : MonoBehaviour
	{
		private class DeltaValue
		{
			/// <summary>
			/// Set to null after disposal so a second Destroy does nothing.
			/// </summary>
			[CanBeNull] private Timer timer;

			private int curValue;
			private readonly int deltaValue;
			private readonly Ease easeType;
			private readonly int easeTime;
			private readonly Action<DeltaValue, int, bool> onChanged;

			public DeltaValue(int deltaValue, Ease easeType, int easeTime, Action<DeltaValue, int, bool> onChanged)
			{
				this.deltaValue = deltaValue;
				this.easeType = easeType;
				this.easeTime = easeTime;
				this.onChanged = onChanged;

				timer = new Timer(TimerType.UnityGraphic, easeTime, OnTimerComplete, OnUpdate);
			}

			public void Destroy()
			{
				if (timer == null)
					return;

				timer.Dispose();
				timer = null;
			}

			private void OnUpdate()
			{
				// For deltaValue 100, if the easing returns 0.5 at the elapsed fraction, newValue
				// is 50. Only 50 minus the last reported amount is passed on.
				var newValue = Mathf.RoundToInt(deltaValue * EasingFunction.GetEasingFunction(easeType)(0, 1, ((float) timer.ElapsedTime) / easeTime));
				onChanged(this, newValue - curValue, false);
				curValue = newValue;
			}

			private void OnTimerComplete()
			{
				// On completion the remaining difference is sent, so the sum of reported steps
				// equals deltaValue exactly despite rounding.
				onChanged(this, deltaValue - curValue, true);
				curValue = deltaValue;
			}
		}

		[CanBeNull]
		public Action<int, bool> changed;

		public int easeTime = 2000;
		public Ease easeType = Ease.EaseInOutQuint;

		private int currentValue;
		private int targetValue;

		private readonly List<DeltaValue> deltaValues = new List<DeltaValue>();

		private void OnDisable()
		{
			Reset();
		}

		public void Reset()
		{
			currentValue = 0;
			targetValue = 0;

			foreach (var deltaValue in deltaValues)
			{
				deltaValue.Destroy();
			}

			deltaValues.Clear();

			// After a reset, listeners receive (0, false).
			if (changed != null)
				changed(currentValue, deltaValues.Any());
		}

		public int Value
		{
			get { return currentValue; }
			set
			{
				// The difference is taken against targetValue, not currentValue, because running
				// animations will still add their remainders. For example, with target 100 and 40
				// shown, setting 150 adds a delta of 50, and the display ends at 150.
				var localDeltaValue = value - targetValue;

				// Store the new value
				targetValue = value;

				// Check if it equal old value.
				if (localDeltaValue == 0)
					return;

				var deltaValue = new DeltaValue(localDeltaValue, easeType, easeTime, OnChanged);

				// Push new raw value to the pipeline there it would be
				// smoothly changed.
				deltaValues.Add(deltaValue);
			}
		}

		private void OnChanged(DeltaValue deltaValue, int delta, bool complete)
		{
			currentValue += delta;

			// Removal happens before notifying, so the last finished animation reports false.
			if (complete)
				deltaValues.Remove(deltaValue);

			if (changed != null)
				changed(currentValue, deltaValues.Any());
		}
	}
}
