/*
 * Loads one remote config object by name. Initialization comes from EvInitSharedConfig, or from
 * Start if the SDK-initialized flag is already set. Each update reads the raw string named
 * SharedConfigName from the Daltavik SDK and parses it from JSON into sharedConfig. While active,
 * it reloads whenever the SDK raises OnConfigUpdated.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using DaltavikGames.Unity.Json;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core {
    /// <summary>
    /// Generic class for all configs
    /// </summary>
    public abstract class SharedConfigHandler<T> : InitializedByEvent<EvInitSharedConfig> where T : class, new() {
        public T sharedConfig;

        public abstract string SharedConfigName {
            get;
        }

        public void Start() {
            // Handles the case where the SDK finished before this component started, which means
            // the init event would already have been missed.
            if (!Initialized && EventManager.SyncBroadcast(new SyncGameFlag(GameFlag.DaltavikSDKInitialized)).value) {
                Init();
            }
        }

        public void UpdateConfig() {
            var configRawData = DaltavikGames.Unity.Daltavik.Instance.GetConfigValue(SharedConfigName);

            // An empty or missing value keeps the previous sharedConfig and logs an error.
            if (!string.IsNullOrEmpty(configRawData)) {
                LogUtils.LogInfo(SharedConfigName + " " + configRawData);
                try {
                    sharedConfig = JsonHelper.getObjectFromJson<T>(configRawData);
                } catch (System.Exception ex) {
                    Debug.LogError(SharedConfigName + " parsing error " + ex);
                }
            } else {
                Debug.LogError(SharedConfigName + " not found");
            }
        }

        /// <summary>
        /// Subscribes to config updates only while initialized and enabled; BecomeInactive removes
        /// the handler.
        /// </summary>
        protected override void BecomeActive() {
            DaltavikGames.Unity.Daltavik.Instance.OnConfigUpdated += UpdateConfig;
        }

        protected override void BecomeInactive() {
            DaltavikGames.Unity.Daltavik.Instance.OnConfigUpdated -= UpdateConfig;
        }

        protected override void UpdateState() {
            UpdateConfig();
        }
    }
}
