/*
 * Loads external sounds and music through queued CmdLoad commands, then marks loading done and
 * broadcasts EvLoadingCompleted. SyncLoadingcompleted lets code that appears after that single
 * event still ask whether loading finished.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.SceneLoading
{
	public class ContentLoader : MonoBehaviour
	{
		readonly Executor executor = new Executor ("ContentLoader");

		void Start ()
		{
			executor.AddCommand (new CmdLoad (LoadOperation.LoadExternalSounds));
			executor.AddCommand (new CmdLoad (LoadOperation.LoadExternalMusic));
			// Added after both load commands, so completion is flagged behind them.
			executor.AddCommand (new CmdInvokeUnityAction (MarkComplete));
		}

		void OnEnable ()
		{
			EventManager.Subscribe<SyncLoadingcompleted> (OnSyncLoadingCompleted);
		}

		void OnDisable ()
		{
			EventManager.Unsubscribe<SyncLoadingcompleted> (OnSyncLoadingCompleted);
		}

		void OnDestroy ()
		{
			executor.Dispose ();
		}

		void MarkComplete ()
		{
			Completed = true;
			EventManager.Broadcast (new EvLoadingCompleted ());
		}

		void OnSyncLoadingCompleted (SyncLoadingcompleted ev)
		{
			ev.completed = Completed;
		}

		bool Completed { get; set; }
	}
}
