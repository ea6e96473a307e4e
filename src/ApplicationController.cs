/*
 * Bootstraps the application: the first controller survives scene loads, spawns persistent
 * prefabs, sets the frame rate and queues an executor chain that may wait for SDK initialization,
 * then broadcasts the shared config, user data, delayed consumable and life system init events
 * before marking itself initialized. Later copies from reloaded scenes destroy themselves and hand
 * their prefab lists to the surviving controller. Every frame it rebroadcasts Update, FixedUpdate
 * and Escape presses as events, and it answers a synchronous query about its initialized flag.
 */
using System.Collections.Generic;
using Assets.Scripts.Analytics;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.LifeSystem;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts
{
    public struct EvShowErrorWindow
    {
        public readonly Utils.Diagnostics.ErrorCode code;

        public EvShowErrorWindow(Utils.Diagnostics.ErrorCode code)
        {
            this.code = code;
        }
    }
    /// <summary>
    /// Synchronous query event: the broadcast passes this object to the subscriber, which writes
    /// the controller's flag into it for the caller to read back.
    /// </summary>
    public class SyncApplicationControllerInitiled
    {
        public bool initialized = false;
    }

	public class ApplicationController : MonoBehaviour
	{
	    private readonly Executor executor = new Executor("ApplicationController");
	    private readonly List<GameObject> instatiatedPrefabs = new List<GameObject>();
	    private bool initialized;

	    [NotNull]
        public GameObject[] prefabs;

        [NotNull]
        public GameObject[] sceneDependedPrefabs;

        public int androidTargetFPS = 30;
        public int iOSTargetFPS = 60;

        /// <summary>
        /// Set by the first controller to wake and used to reject later copies.
        /// </summary>
        static private ApplicationController instance;

		private void Awake()
		{
			// A copy from a reloaded scene removes itself, but its prefab list goes to the
			// surviving controller, which skips prefabs it already spawned and spawns the
			// scene-dependent ones again.
			if (instance != null)
			{
				Destroy(gameObject);
                instance.InstantiatePrefabs(prefabs);
			}
			else
			{
				instance = this;
			}
		}

        void OnEnable()
        {
            EventManager.Subscribe<SyncApplicationControllerInitiled>(OnSyncApplicationControllerInitiled);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<SyncApplicationControllerInitiled>(OnSyncApplicationControllerInitiled);
        }

        void OnSyncApplicationControllerInitiled(SyncApplicationControllerInitiled ev)
        {
            ev.initialized = initialized;
        }

        private void Start()
		{
			DontDestroyOnLoad(gameObject);
            InstantiatePrefabs(prefabs);

            Application.runInBackground = false;
            QualitySettings.vSyncCount = 0;

            Application.targetFrameRate = 
                Application.platform == RuntimePlatform.Android ? androidTargetFPS : iOSTargetFPS;

            // If the SDK is not ready yet, the chain first waits for its initialized event;
            // otherwise that wait is skipped.
            if (!EventManager.SyncBroadcast<SyncDaltavikSdkInitilized>(new SyncDaltavikSdkInitilized()).initialized)
            {
                executor.AddCommand(new CmdWaitEvent<EvDaltavikSdkInitialized>());
            }


             // Commands are queued in this order, with MarkInitialized after the four init
             // broadcasts and the load-time point last.
             executor.AddCommand(new CmdBroadcastEvent<EvInitSharedConfig>(new EvInitSharedConfig()));
            executor.AddCommand(new CmdBroadcastEvent<EvInitUserData>(new EvInitUserData()));
            executor.AddCommand(new CmdBroadcastEvent<EvApplyDelayedConsumableChanges>(new EvApplyDelayedConsumableChanges()));
            executor.AddCommand(new CmdBroadcastEvent<EvInitLifeSystem>(new EvInitLifeSystem()));

            executor.AddCommand(new CmdInvokeUnityAction(MarkInitialized));
            executor.AddCommand(new CmdBroadcastEvent<EvPointInGame>(new EvPointInGame(PointsInGame.timeElapLoad)));            
        }

		private void OnDestroy()
		{
            executor.Dispose();
		}

        private void MarkInitialized()
        {
            initialized = true;
            EventManager.Broadcast(new EvApplicationControllerInitialized());
        }

        private void Update()
        {
            EventManager.Broadcast(new EvUpdate());

            // Escape is forwarded as a back-button event only while the ButtonBackLocked mode is
            // not enabled.
            if (Input.GetKeyUp(KeyCode.Escape) && !EventManager.SyncBroadcast<SyncModeState>(new SyncModeState(Mode.ButtonBackLocked)).enabled)
            {                
                EventManager.Broadcast(new EvButtonUp(KeyCode.Escape));
            }
        }

        void FixedUpdate()
        {
            EventManager.Broadcast(new EvFixedUpdate());
        }

        /// <summary>
        /// Persistent prefabs are matched by reference, so each is spawned at most once per
        /// controller; scene-dependent prefabs are spawned on every call and are not kept across
        /// loads.
        /// </summary>
        public void InstantiatePrefabs(GameObject[] prefabs)
        {
            foreach (var prefab in prefabs)
            {
                if (!instatiatedPrefabs.Contains(prefab))
                {
                    instatiatedPrefabs.Add(prefab);
                    DontDestroyOnLoad(Instantiate(prefab));
                }
            }

            foreach (var prefab in sceneDependedPrefabs)
            {
                Instantiate(prefab);
            }
        }
	}
}
