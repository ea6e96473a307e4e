/*
 * Base for puzzle UI views. Awake builds the elements array through GenerateContent, and Start
 * broadcasts that the feature UI exists. While enabled, the view answers content and sound sync
 * queries and marks matched elements as collected. It also deactivates itself when level features
 * are turned off. Subclasses decide what the elements are and how the sync queries are answered.
 */
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public abstract class CollectPuzzleBase : MonoBehaviour {
        /// <summary>
        /// Set once in Awake. Indexes in EvPuzzleElementsMatched refer to positions in this array.
        /// </summary>
        protected IPuzzleElement[] elements;

        public abstract int PuzzleElementsCount { get; }

        protected abstract IPuzzleElement[] GenerateContent();
        protected abstract void OnSyncPuzzleContent(SyncPuzzleContent ev);
        protected abstract void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev);

        protected virtual void Awake() {
            elements = GenerateContent();
        }

        protected virtual void Start() {
            EventManager.Broadcast(new EvFeatureUIInstantiated());
        }

        /// <summary>
        /// Subscriptions follow the enabled state, so a disabled view answers no sync queries and
        /// misses any matches broadcast while it is off.
        /// </summary>
        private void OnEnable() {
            EventManager.Subscribe<SyncPuzzleContent>(OnSyncPuzzleContent);
            EventManager.Subscribe<EvPuzzleElementsMatched>(OnPuzzleElementsMatched);
            EventManager.Subscribe<SyncPuzzleSoundForMatching>(OnSyncSpecialSoundForMatching);
            EventManager.Subscribe<EvDeactivateLevelFeatures>(OnDeactivateLevelFeatures);
        }

        private void OnDisable() {
            EventManager.Unsubscribe<SyncPuzzleContent>(OnSyncPuzzleContent);
            EventManager.Unsubscribe<EvPuzzleElementsMatched>(OnPuzzleElementsMatched);
            EventManager.Unsubscribe<SyncPuzzleSoundForMatching>(OnSyncSpecialSoundForMatching);
            EventManager.Unsubscribe<EvDeactivateLevelFeatures>(OnDeactivateLevelFeatures);
        }

        /// <summary>
        /// Deactivating the object triggers OnDisable, which drops all four subscriptions.
        /// </summary>
        protected virtual void OnDeactivateLevelFeatures(EvDeactivateLevelFeatures ev) {
            gameObject.SetActive(false);
        }

        protected virtual void OnPuzzleElementsMatched(EvPuzzleElementsMatched ev) {
            foreach (var elementIndex in ev.elementIndexes) {
                // An index past the end logs a warning instead of throwing, and the other indexes
                // in the event are still handled.
                if (elements.Length > elementIndex) {
                    var element = elements[elementIndex];
                    // Already collected elements are skipped, so setter side effects such as
                    // animator increments run only once per element.
                    if (!element.Collected) {
                        element.Collected = true;
                    }
                } else {
                    Debug.LogWarning("Puzzle element not found");
                }
            }
        }
    }
}
