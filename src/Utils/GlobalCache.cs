/*
 * Keeps reference-counted modes and boolean game flags, driven entirely by event-manager messages.
 * Toggle events raise or lower a count per mode, and a mode is active while its count is above
 * zero. Handlers write answers into the Sync message objects' mutable fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils
{
	public struct EvToggleMode
	{
		public readonly Mode mode;
		public readonly bool enabled;

		public EvToggleMode(Mode mode, bool enabled)
		{
			this.mode = mode;
			this.enabled = enabled;
		}
	}

	public struct EvModeChanged
	{
		public readonly Mode mode;
		public readonly bool enabled;

		public EvModeChanged(Mode mode, bool enabled)
		{
			this.mode = mode;
			this.enabled = enabled;
		}
	}

	public struct EvResetMode
	{
		public readonly Mode mode;

		public EvResetMode(Mode mode)
		{
			this.mode = mode;
		}
	}

	public class SyncModeState
	{
		public readonly Mode mode;
		public bool enabled;

		public SyncModeState(Mode mode)
		{
			this.mode = mode;
		}
	}

	public class SyncGameFlag
	{
		public readonly GameFlag flag;
		public bool value;

		public SyncGameFlag(GameFlag flag)
		{
			this.flag = flag;
		}
	}

	public struct EvSetupFlag
	{
		public readonly GameFlag flag;
		public readonly bool value;

		public EvSetupFlag(GameFlag flag, bool value)
		{
			this.flag = flag;
			this.value = value;
		}
	}

	public class GlobalCache : MonoBehaviour
	{
		/// <summary>
		/// Outstanding enable requests per mode; a missing key counts as zero.
		/// </summary>
		private readonly Dictionary<Mode, int> lockRequests = new Dictionary<Mode, int>();
		private readonly Dictionary<GameFlag, bool> flags = new Dictionary<GameFlag, bool>();

		public void OnEnable()
		{
			EventManager.Subscribe<EvToggleMode>(OnToggleLock);
			EventManager.Subscribe<SyncModeState>(OnSyncMode);
			EventManager.Subscribe<EvResetMode>(OnResetLockMode);

			EventManager.Subscribe<EvSetupFlag>(OnSetupFlag);
			EventManager.Subscribe<SyncGameFlag>(OnSyncGameFlag);
		}

		public void OnDisable()
		{
			EventManager.Unsubscribe<EvToggleMode>(OnToggleLock);
			EventManager.Unsubscribe<SyncModeState>(OnSyncMode);
			EventManager.Unsubscribe<EvResetMode>(OnResetLockMode);

			EventManager.Unsubscribe<EvSetupFlag>(OnSetupFlag);
			EventManager.Unsubscribe<SyncGameFlag>(OnSyncGameFlag);
		}

		public void Start()
		{
			// Broadcasts the starting input-lock state once, so the trigger-hit setting and
			// listeners match the count even before any toggle arrives.
			Validate(Mode.PlayerInputLocked);
		}

		private void OnResetLockMode(EvResetMode ev)
		{
			// Sets the count to zero and broadcasts the inactive state, so the trigger-hit setting and
			// listeners match the count.
			lockRequests[ev.mode] = 0;
			Validate(ev.mode);
		}

		private void OnToggleLock(EvToggleMode ev)
		{
			if (ev.enabled)
			{
				IncreamentCounter(ev.mode);
			}
			else
			{
				DecrementCounter(ev.mode);
			}
		}

		private void OnSyncMode(SyncModeState ev)
		{
			ev.enabled = IsModeActive(ev.mode);
		}

		private void IncreamentCounter(Mode mode)
		{
			int count;
			// TryGetValue leaves count at 0 for an unseen mode, so the first request yields 1.
			lockRequests.TryGetValue(mode, out count);
			++count;
			lockRequests[mode] = count;

			// Only the first request changes state; for example, going from 1 to 2 broadcasts
			// nothing.
			if (count == 1)
			{
				Validate(mode);
			}
		}

		private void DecrementCounter(Mode mode)
		{
			int count;
			lockRequests.TryGetValue(mode, out count);
			--count;

			// An unmatched disable is clamped to zero with a warning; since the count is then 0,
			// the inactive state is broadcast again.
			if (count < 0)
			{
				Debug.LogWarningFormat("lock request count shouldn't be less than zero for {0}", mode);
				count = 0;
			}
			lockRequests[mode] = count;

			// Only the step down to zero announces that the mode is inactive; 2 to 1 stays silent.
			if (count == 0)
			{
				Validate(mode);
			}
		}

		private bool IsModeActive(Mode mode)
		{
			int count;
			lockRequests.TryGetValue(mode, out count);
			return count > 0;
		}

		private void Validate(Mode mode)
		{
			var active = IsModeActive(mode);
			if (mode == Mode.PlayerInputLocked)
			{
				// Physics queries ignore trigger colliders while input is locked and hit them
				// again once it is unlocked.
				Physics.queriesHitTriggers = !active;
			}
			EventManager.Broadcast<EvModeChanged>(new EvModeChanged(mode, active));
		}

		private void OnSyncGameFlag(SyncGameFlag ev)
		{
			ev.value = GetFlag(ev.flag);
		}

		private void OnSetupFlag(EvSetupFlag ev)
		{
			// A later setup overwrites an earlier one; flags are not counted.
			flags[ev.flag] = ev.value;
		}

		public bool GetFlag(GameFlag flag)
		{
			bool isSet;
			// An unset flag reads as false.
			flags.TryGetValue(flag, out isSet);
			return isSet;
		}
	}
}
