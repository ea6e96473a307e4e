/*
 * Spawns a story point prefab and reports completion once an EvStoryLinePromoted event says that
 * story point has been shown. Execute stores the executor, subscribes, then instantiates. The
 * handler sets Completed, unsubscribes and asks the executor to validate completion. Dispose
 * unsubscribes again in case that event never came.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Story
{
	public class CmdShowStoryPoint : ICommand
	{
		private Executor executorOrNull;

		private readonly ElementId id;
		private readonly StoryPoint prefab;

		public bool Completed { get; private set; }

		public CmdShowStoryPoint(ElementId id, StoryPoint prefab)
		{
			this.id = id;
			this.prefab = prefab;
		}

		public void Execute(Executor executor)
		{
			executorOrNull = executor;
			// Subscribing before Instantiate means a promotion raised while the prefab is being
			// created is still caught.
			EventManager.Subscribe<EvStoryLinePromoted>(OnStoryLinePromoted);
			Object.Instantiate(prefab);
		}

		private void OnStoryLinePromoted(EvStoryLinePromoted ev)
		{
			// Events for other story points, or for this one while shown is still false, are
			// ignored.
			if (ev.state.storyPoint == id && ev.state.shown)
			{
				Completed = true;
				EventManager.Unsubscribe<EvStoryLinePromoted>(OnStoryLinePromoted);

				if (executorOrNull != null)
					executorOrNull.ValidateCompletion();
			}
		}

		public void Dispose()
		{
			EventManager.Unsubscribe<EvStoryLinePromoted>(OnStoryLinePromoted);
		}
	}
}
