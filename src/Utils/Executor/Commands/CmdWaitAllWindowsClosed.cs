/*
 * Completes when the window queue is empty: first by a synchronous query in Execute, then by
 * following queue state-change events until Dispose unsubscribes.
 */
using Assets.Scripts.UI.Windows;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdWaitAllWindowsClosed : ICommand
	{
		public bool Completed { get; private set; }
		
		private Executor executorOrNull;
		
		public void Execute(Executor executor)
		{
			EventManager.Subscribe<EvWindowsQueueStateChanged>(this.OnWindowsQueueStateChanged);
			executorOrNull = executor;
			Completed = EventManager.SyncBroadcast(new SyncWindowsQueueState()).isEmpty;
			
			if (Completed)
			{
				executorOrNull.ValidateCompletion();
			}
		}
		
		private void OnWindowsQueueStateChanged(EvWindowsQueueStateChanged ev)
		{
			Completed = ev.isEmpty;
			// An event can arrive after subscribing but before the executor is stored, so this
			// check avoids reporting to no executor.
			if (executorOrNull != null)
			{
				executorOrNull.ValidateCompletion();
			}
		}
		
		public void Dispose()
		{
			EventManager.Unsubscribe<EvWindowsQueueStateChanged>(this.OnWindowsQueueStateChanged);
		}
	}
}
