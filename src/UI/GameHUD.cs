/*
 * Passes each EvToggleGameTimerView flag on to the enableTimer UnityEvent. It listens only while
 * enabled, so listeners wired in the inspector get the flag only during that time.
 */
using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class GameHUD : MonoBehaviour
	{
		public UnityEventBool enableTimer;

		private void OnEnable()
		{
			EventManager.Subscribe<EvToggleGameTimerView>(OnToggleGameTimerView);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<EvToggleGameTimerView>(OnToggleGameTimerView);
		}

		private void OnToggleGameTimerView(EvToggleGameTimerView ev)
		{
			enableTimer.Invoke(ev.enabled);
		}
	}

}
