using UnityEngine.Events;
using Assets.Scripts.Utils.Timers;

namespace Assets.Scripts.Utils
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Animation base class. Run "Animate" method for 'duration' seconds.
    /// Derived classes should implement "Animate" method.
	/// </summary>
	public abstract class AnimableBase
	{
        public UnityAction onComplete;

		Timer timer;

        protected AnimableBase(TimerType type, int startDelay, int duration, UnityAction onComplete)
		{
            this.onComplete = onComplete;
			timer = new Timer(type, duration, -startDelay, _OnComplete, OnUpdate);
		}

		public virtual void Dispose()
		{
			onComplete = null;
			DisposeTimer();
		}

		private void _OnComplete()
		{
            Animate(1); //последний кадр

			if (onComplete != null)
			{
				onComplete();
				onComplete = null;
			}
			DisposeTimer();
		}

        /// <param name="progress">от 0 до 1</param>
        protected abstract void Animate(float progress);

		private void DisposeTimer()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		private void OnUpdate()
		{
			Animate(timer.Progress);
		}
	}
}
