/*
 * Base for MonoBehaviours that initialize once, either on the first event of type T or through an
 * explicit Init call. UpdateState runs once inside Init. After that, BecomeActive and
 * BecomeInactive follow OnEnable and OnDisable.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay {
    public abstract class InitializedByEvent<T> : MonoBehaviour {
        protected bool Initialized { get; private set; }

        protected abstract void BecomeActive();
        protected abstract void BecomeInactive();
        protected abstract void UpdateState();

        /// <summary>
        /// Listens for the init event only while enabled. If already initialized, it resumes its
        /// active state at once.
        /// </summary>
        private void OnEnable() {
            EventManager.Subscribe<T>(OnInitializeEvent);
            if (Initialized) {
                BecomeActive();
            }
        }

        private void OnDisable() {
            if (Initialized) {
                BecomeInactive();
            }
            EventManager.Unsubscribe<T>(OnInitializeEvent);
        }

        private void OnInitializeEvent(T ev) {
            if (Init()) {
                BecomeActive();
            }
        }

        /// <summary>
        /// A second call logs a warning and returns false, so the event handler does not call
        /// BecomeActive twice.
        /// </summary>
        protected bool Init() {
            if (Initialized) {
                Debug.LogWarningFormat("Second time initialization for {0}", GetType().Name);
                return false;
            }

            // Set before UpdateState, so code that runs inside UpdateState already sees the
            // component as initialized.
            Initialized = true;
            UpdateState();
            return true;
        }
    }
}
