using System;
using Assets.Scripts.UI.Windows;
using UnityEngine.Events;
using UnityEngine;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdShowWindow : ICommand
	{
		public bool Completed { get; private set; }
		
		private readonly WindowID id;
		private readonly bool waitWindowDestroyed;

		private Executor executorOrNull;
		private Window windowOrNull;
		
		public CmdShowWindow(WindowID id, bool waitWindowDestroyed = true)
		{
			this.id                  = id;
			this.waitWindowDestroyed = waitWindowDestroyed;
		}
		
		public void Execute(Executor executor)
		{
			executorOrNull   = executor;

			SyncOpenWindow response = EventManager.SyncBroadcast(new SyncOpenWindow(id));
			
			if (response.window && waitWindowDestroyed)
			{
				EventManager.Subscribe<EvWindowDestroyed>(this.OnWindowDestroyed);
				windowOrNull = response.window;
			}
			else
			{
				Completed = true;
				executor.ValidateCompletion();
			}
		}
		
		private void OnWindowDestroyed(EvWindowDestroyed ev)
		{
			if (executorOrNull != null && ev.window == windowOrNull)
			{
				EventManager.Unsubscribe<EvWindowDestroyed>(this.OnWindowDestroyed);
				Completed = true;
				executorOrNull.ValidateCompletion();
			}
		}
		
		public void Dispose()
		{
			EventManager.Unsubscribe<EvWindowDestroyed>(this.OnWindowDestroyed);
		}
	}
}
