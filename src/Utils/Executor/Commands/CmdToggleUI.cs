/*
 * Asks a UI visibility group to show or hide by broadcasting a toggle event. It completes once a
 * synchronous state query reports the whole group in the requested state. Execute must run first,
 * because it stores the executor that every completion check reports to. Visibility-change events
 * for the group trigger rechecks, and Dispose removes that subscription.
 */
using Assets.Scripts.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdToggleUI : ICommand
	{
		public bool Completed { get; private set; }

		private Executor executorOrNull;
		private readonly UIVisibilityGroup visibilityGroup;
		private readonly bool enabled;
		private readonly bool skipHideAnimation;
		
		public CmdToggleUI(UIVisibilityGroup visibilityGroup, bool enabled, bool skipHideAnimation = false)
		{
			this.visibilityGroup = visibilityGroup;
			this.enabled = enabled;
			this.skipHideAnimation = skipHideAnimation;
		}
		
		public void Execute(Executor executor)
		{
			executorOrNull = executor;
			EventManager.Subscribe<EvUIVisilibityStateChanged>(this.OnUIVisibilityChanged);
			EventManager.Broadcast(new EvToggleUI(visibilityGroup, enabled, skipHideAnimation, null, null));
			// Checked right away, since the group may already be in the requested state and then
			// raise no change event.
			CheckCompletion();
		}
		
		private void OnUIVisibilityChanged(EvUIVisilibityStateChanged ev)
		{
			if (!Completed && ev.groups.Contains(visibilityGroup))
			{
				CheckCompletion();
			}
		}
		
		private void CheckCompletion()
		{
			SyncUIVisibilityState syncState = EventManager.SyncBroadcast(new SyncUIVisibilityState(visibilityGroup));
			Completed =
				(enabled && syncState.allVisible) ||
				(syncState.allHidden && !enabled);
			executorOrNull.ValidateCompletion();
		}

		public void Dispose()
		{
			EventManager.Unsubscribe<EvUIVisilibityStateChanged>(this.OnUIVisibilityChanged);
		}
	}
}
