/*
 * Completes on the first event of type T that arrives after Execute, then unsubscribes; Dispose
 * also unsubscribes if no event came.
 */
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdWaitEvent<T> : ICommand
	{
		public bool Completed { get; private set; }
		
		private Executor executorOrNull;
		
		public void Execute(Executor executor)
		{
			EventManager.Subscribe<T>(this.OnEvent);
			executorOrNull = executor;
		}
		
		private void OnEvent(T ev)
		{
			// Subscribing happens before the executor is stored, so an event in that gap is
			// ignored.
			if (executorOrNull != null)
			{
				Completed = true;
				executorOrNull.ValidateCompletion();
				EventManager.Unsubscribe<T>(this.OnEvent);
			}
		}
		
		public void Dispose()
		{
			EventManager.Unsubscribe<T>(this.OnEvent);
		}
	}
}
