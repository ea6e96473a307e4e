/*
 * Executor command that broadcasts a request to show a dialog, tagged with the current chapter's
 * story line state. It completes once a dialog-shown event with the same id arrives.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts.Story.CutScenes
{
	public class CmdShowDialog : ICommand
	{
		private readonly DialogConfig cfg;

		private Executor executor;

		public bool Completed { get; private set; }

		public CmdShowDialog(DialogConfig cfg)
		{
			this.cfg = cfg;
		}

		public void Execute(Executor executor)
		{
			this.executor = executor;
			// Subscription comes before the broadcast so the shown reply cannot arrive unobserved.
			EventManager.Subscribe<EvDialogShown>(OnDialogShown);
			SyncCurrentChapter syncCurrentChapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
			StoryLineState state = EventManager.SyncBroadcast(new SyncStoryLineState(syncCurrentChapter.caseId, syncCurrentChapter.chapterId)).state;
			EventManager.Broadcast(new EvShowDialog(cfg, state));
		}

		public void Dispose()
		{
			EventManager.Unsubscribe<EvDialogShown>(OnDialogShown);
		}

		private void OnDialogShown(EvDialogShown ev)
		{
			// The Completed check keeps repeated events with the same id from calling
			// ValidateCompletion twice.
			if (!Completed && ev.id == cfg.id)
			{
				Completed = true;
				executor.ValidateCompletion();
			}
		}
	}
}
