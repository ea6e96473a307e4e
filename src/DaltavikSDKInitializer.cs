/*
 * Creates the Daltavik SDK once and reports when its setup is done. Start keeps this object and a
 * new instance of the SDK prefab across scene loads. It then queues an init command, followed by a
 * command that sets a flag and broadcasts EvDaltavikSdkInitialized. Code that starts after that
 * one-off event can ask through SyncDaltavikSdkInitilized instead.
 */
using Assets.Scripts.Utils;
using DaltavikGames.Unity;
using UnityEngine;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts
{
    /// <summary>
    /// Query answered by the initializer; initialized stays false when no initializer is enabled to
    /// answer.
    /// </summary>
    public class SyncDaltavikSdkInitilized
    {
        public bool initialized;
    }

    public class DaltavikSDKInitializer : MonoBehaviour
    {
        public Daltavik sdkPrefab;

        bool initialized;

        readonly Executor executor = new Executor ("DaltavikSDKInitializer");

        void Awake()
        {
            // If more than one instance exists, this one removes its own game object.
            if (FindObjectsOfType(GetType()).Length > 1)
            {
                Destroy(gameObject);
            }
        }

        void OnEnable ()
        {
            EventManager.Subscribe<SyncDaltavikSdkInitilized> (OnSyncDaltavikSdkInitialized);
        }

        void OnDisable ()
        {
            EventManager.Unsubscribe<SyncDaltavikSdkInitilized> (OnSyncDaltavikSdkInitialized);
        }

        void Start ()
        {
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(Instantiate(sdkPrefab));
            executor.AddCommand (new CmdInitDaltavikSDK ());
            // Added after the init command, so the flag and the event come behind the SDK setup.
            executor.AddCommand (new CmdInvokeUnityAction (MarkInitialized));
        }

        void OnDestroy ()
        {
            executor.Dispose ();
        }

        void MarkInitialized ()
        {
            initialized = true;
            EventManager.Broadcast (new EvDaltavikSdkInitialized ());
        }

        void OnSyncDaltavikSdkInitialized (SyncDaltavikSdkInitilized ev)
        {
            ev.initialized = initialized;
        }
    }
}
