/*
 * Shows the level countdown as text and as a progress fraction through UnityEvents. It is seeded
 * on enable and updated on each EvLevelTimeChanged. It also answers SyncLevelTimer by placing
 * itself in the request, so other code can reach the enabled view.
 */
using System;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class SyncLevelTimer
	{
		public LevelTimerView view;
	}

	public class LevelTimerView : MonoBehaviour
	{
		public UnityEventString timerText;
		public UnityEventFloat progress;

		private void OnEnable()
		{
			EventManager.Subscribe<EvLevelTimeChanged>(OnTimerChanged);
			EventManager.Subscribe<SyncLevelTimer>(OnSyncLevelTimer);

			var syncTime = EventManager.SyncBroadcast(new SyncLevelTime());
			if (syncTime.success)
				UpdateTime(syncTime.timeLeft, syncTime.timeToComplete);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<EvLevelTimeChanged>(OnTimerChanged);
			EventManager.Unsubscribe<SyncLevelTimer>(OnSyncLevelTimer);
		}

		private void OnSyncLevelTimer(SyncLevelTimer ev)
		{
			ev.view = this;
		}

		private void OnTimerChanged(EvLevelTimeChanged ev)
		{
			UpdateTime(ev.timeLeft, ev.timeToComplete);
		}

		private void UpdateTime(int timeLeft, int timeToComplete)
		{
			var ts = TimeSpan.FromMilliseconds(timeLeft);

			// 125000 ms shows as "2:05". Only the Minutes component is used, so whole hours are
			// dropped.
			timerText.Invoke(string.Format("{0:D1}:{1:D2}", ts.Minutes, ts.Seconds));

			// Skipped when timeToComplete is zero or less to avoid dividing by zero. For example,
			// 30000 of 60000 gives 0.5.
			if (timeToComplete > 0)
				progress.Invoke(Mathf.Clamp(timeLeft / (float) timeToComplete, 0, 1));
		}
	}
}
