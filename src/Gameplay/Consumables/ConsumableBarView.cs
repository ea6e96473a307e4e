/*
 * Drives a bar for one consumable type through UnityEvents. The count is fetched with a
 * synchronous SyncConsumable query on Start, on EvLocationActivated and on EvConsumableChanged. It
 * is then pushed to the count and empty events, and for lives only to the full events. Separately,
 * while the window matching buyWindowID is open, the view disables the button and hides its image.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Consumables
{
    public class ConsumableBarView : MonoBehaviour
    {
        public ConsumableType type;
        public UnityEventInt consumableCountChanged;
        public UnityEventBool isEmpty;
        public UnityEventBool isNonEmpty;
        public UnityEventBool isFull;
        public UnityEventBool isNonFull;
        public Button button;
        public WindowID buyWindowID;

        void OnEnable()
        {
            EventManager.Subscribe<EvConsumableChanged>(OnConsumableChanged);
            EventManager.Subscribe<EvLocationActivated>(OnActivateLocation);
            EventManager.Subscribe<SyncOpenWindow>(OnOpenWindow);
            EventManager.Subscribe<EvWindowClosed>(OnWindowClosed);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<EvConsumableChanged>(OnConsumableChanged);
            EventManager.Unsubscribe<EvLocationActivated>(OnActivateLocation);
            EventManager.Unsubscribe<SyncOpenWindow>(OnOpenWindow);
            EventManager.Unsubscribe<EvWindowClosed>(OnWindowClosed);
        }

        void Start()
        {
            UpdateState();
        }

        void OnActivateLocation(EvLocationActivated ev)
        {
            UpdateState();
        }

        void OnConsumableChanged(EvConsumableChanged ev)
        {
            UpdateState();
        }

        void OnWindowClosed(EvWindowClosed ev)
        {
            OnWindowStateChanged(ev.window.id, true);
        }

        void OnOpenWindow(SyncOpenWindow ev)
        {
            OnWindowStateChanged(ev.id, false);
        }

        /// <summary>
        /// closed is true for EvWindowClosed and false for SyncOpenWindow; other window ids and a
        /// missing button are ignored.
        /// </summary>
        void OnWindowStateChanged(WindowID windowID, bool closed)
        {
            if (button && windowID == buyWindowID)
            {
                button.interactable = closed;

                var image = button.GetComponent<Image>();
                if (image)
                {
                    image.enabled = closed;
                }
            }
        }

        void UpdateState()
        {
            var count = EventManager.SyncBroadcast(new SyncConsumable(type)).count;
            UpdateState(count);
        }

        /// <summary>
        /// Each event pair is complementary: a count of 0 fires isEmpty(true) and
        /// isNonEmpty(false).
        /// </summary>
        void UpdateState(int count)
        {
            consumableCountChanged.Invoke(count);
            isEmpty.Invoke(count == 0);
            isNonEmpty.Invoke(count > 0);

            // Full state is reported only for lives. A maxLivesCount of 0 means no cap, so isFull
            // is false and isNonFull true; with a cap of 5, a count of 5 gives isFull true and
            // isNonFull false.
            if (type == ConsumableType.Life)
            {
                var maxCount = GameplaySettings.Instance.sharedConfig.maxLivesCount;
                isFull.Invoke(maxCount > 0 && count >= maxCount);
                isNonFull.Invoke(maxCount == 0 || count < maxCount);
            }
        }
    }
}
