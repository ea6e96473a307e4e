/*
 * Messages and a command for content loading. CmdLoad asks for a loader of its type through
 * SyncStartLoading and reports to its executor when that loader finishes.
 */
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;

namespace Assets.Scripts.SceneLoading
{
	public class SyncLoadingcompleted
	{
		public bool completed;
	}

	public class SyncStartLoading
	{
		public readonly LoadOperation type;
		public ILoader loader;

		public SyncStartLoading(LoadOperation type)
		{
			this.type = type;
		}
	}

	public class CmdLoad : ICommand
	{
		readonly LoadOperation type;

		Executor executor;
		ILoader loader;

		public CmdLoad (LoadOperation type)
		{
			this.type = type;
		}

		public void Execute (Executor executor)
		{
			this.executor = executor;

			loader = EventManager.SyncBroadcast (new SyncStartLoading (type)).loader;
			// No handler, or a loader that has already finished, counts as done at once, so
			// completion does not wait.
			if (loader == null || loader.Completed) {
				MarkComplete ();
			}
			else {
				loader.OnLoadingComplete += MarkComplete;
			}
		}

		void MarkComplete ()
		{
			if (loader != null) {
				// Unhooks so that a later completion event does not run this again.
				loader.OnLoadingComplete -= MarkComplete;
			}
			Completed = true;
			if (executor != null) {
				executor.ValidateCompletion ();
			}
		}

		public bool Completed { get; private set; }

		public void Dispose ()
		{
		}
	}

}
