/*
 * Runs one story point as a command sequence built in Start. For each story object it queues a
 * show command, then an EvPromoteStoryLine carrying that object's index and step count with shown
 * false. After the last object it queues a final promotion with shown true, a log line, and
 * DestroySelf, which removes the spawned clue items and the point itself. SyncStoryObjectIsActive
 * is a query: the StoryPoint with the matching id answers it from the current chapter's story line
 * state.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using System;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Story
{
	/// <summary>
	/// Query passed by reference through SyncBroadcast; isActive stays false unless a StoryPoint
	/// with the same id answers.
	/// </summary>
	public class SyncStoryObjectIsActive
	{
		public readonly ElementId storyPoint;
		public readonly int storyObjectIndex;
		public bool isActive;

		public SyncStoryObjectIsActive(ElementId storyPoint, int storyObjectIndex)
		{
			this.storyPoint = storyPoint;
			this.storyObjectIndex = storyObjectIndex;
		}
	}

	public class StoryPoint : MonoBehaviour
	{
		public ElementId id;
		[GameObject(typeof(IStoryObject), true)]
		public GameObject[] storyObjects;
		[GameObject(typeof(AnimatedStoryObject), true)]
		public GameObject[] clueItemsPrefabs = new GameObject[0];

		/// <summary>
		/// Instances made from clueItemsPrefabs in Start and destroyed in DestroySelf.
		/// </summary>
		private GameObject[] clueItems = new GameObject[0];

		private ElementId state;

		private readonly Executor executor = new Executor("StoryPoint");

		private void OnEnable()
		{
			EventManager.Subscribe<SyncStoryObjectIsActive>(OnSyncStoryObjectIsActive);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<SyncStoryObjectIsActive>(OnSyncStoryObjectIsActive);
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}

		private void OnSyncStoryObjectIsActive(SyncStoryObjectIsActive ev)
		{
			// Only the point with the queried id answers. For example, a query for (id, 2) is true
			// only if the current story line state names this point and storyObjectIndex 2.
			if (ev.storyPoint == id)
			{
				var syncChapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
				var syncState = EventManager.SyncBroadcast(new SyncStoryLineState(syncChapter.caseId, syncChapter.chapterId));

				ev.isActive = syncState.state.storyPoint == ev.storyPoint && syncState.state.storyObjectIndex == ev.storyObjectIndex;
			}
		}

		private void Start()
		{
			// Sizes clueItems to the prefab count so each prefab has one slot.
			Array.Resize(ref clueItems, clueItemsPrefabs.Length);

			for (int i = 0; i < clueItemsPrefabs.Length; ++i)
			{
				clueItems[i] = Instantiate(clueItemsPrefabs[i]);
			}

			for (int i = 0; i < storyObjects.Length; ++i)
			{
				var prefab = storyObjects[i];

				// With two story objects the queue is: show 0, promote 0, show 1, promote 1,
				// promote 2 with shown true, log, destroy.
				executor.AddCommand(new CmdShowStoryObject(prefab, id, i, 0));
				executor.AddCommand(new CmdBroadcastEvent<EvPromoteStoryLine>(
		          	new EvPromoteStoryLine(new StoryLineState(id, i, prefab.GetComponent<IStoryObject>().StepsCount, false))));
			}

			// Index storyObjects.Length is one past the last object, with zero steps and shown
			// true, marking the whole point as finished.
			executor.AddCommand(new CmdBroadcastEvent<EvPromoteStoryLine>(new EvPromoteStoryLine(new StoryLineState(id, storyObjects.Length, 0, true))));
			executor.AddCommand(new CmdLogMessage(string.Format("Story point completed {0}", id)));
			executor.AddCommand(new CmdInvokeUnityAction(DestroySelf));
		}

		private void DestroySelf()
		{
			foreach (var go in clueItems)
			{
				Object.Destroy(go.gameObject);
			}
			Object.Destroy(gameObject);
		}

		public CameraMarkerDesc InitialCameraPosition
		{
			// Reads the first story object, so storyObjects needs at least one entry.
			get { return storyObjects[0].GetComponent<IStoryObject>().InitialCameraPosition; }
		}
	}
}
