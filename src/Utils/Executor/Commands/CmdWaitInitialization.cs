/*
 * Command that finishes once the game controller reports it is initialized, then tells its
 * executor to move on. It subscribes to the initialization event before asking synchronously
 * whether initialization already happened, so neither an earlier nor a later initialization is
 * missed.
 */
using Assets.Scripts.Gameplay.ActivationPrerequisites;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdWaitInitialization : ICommand
	{
		private Executor executorOrNull;

		public CmdWaitInitialization()
		{
		}

		public void Execute(Executor executor)
		{
			// Stored so that a completion arriving later through the event can still reach the
			// executor.
			executorOrNull = executor;

			EventManager.Subscribe<EvGameControllerInitialized>(OnGameControllerInitialized);
			var result = EventManager.SyncBroadcast( new SyncGameControllerInitialized() );
			if ( result.initialized )
			{
				MarkComplete();
			}
		}

		public bool Completed
		{
			get; private set;
		}

		public void Dispose()
		{
			EventManager.Unsubscribe<EvGameControllerInitialized>(OnGameControllerInitialized);
		}

		private void MarkComplete()
		{
			Completed = true;
			if (executorOrNull != null)
			{
				executorOrNull.ValidateCompletion();
			}
		}

		private void OnGameControllerInitialized(EvGameControllerInitialized ev)
		{
			MarkComplete();
		}
	}
}
