/*
 * Handles requests to use a power-up, which arrive as EvUsePowerUp events while the component is
 * enabled. If a synchronous consumable query reports stock, the power-up runs at once. Otherwise
 * the buy window opens, the request is stored, and it runs after a completed purchase. Running a
 * power-up first calls the request's callback, then sends the field handler event for its type.
 * Sound is played and one unit is spent only when that handler reports it executed.
 */
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.BuyPowerUp;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field {
    public struct EvUsePowerUp {
        public readonly PowerUpSettings settings;
        public readonly PowerUpReason reason;
        public readonly UnityAction onPowerUp;
        
        public EvUsePowerUp(PowerUpSettings settings, PowerUpReason reason, UnityAction onPowerUp) {
            this.settings = settings;
            this.reason = reason;
            this.onPowerUp = onPowerUp;
        }
    }

    public class PowerUps : MonoBehaviour {
        /// <summary>
        /// Holds the request waiting for a purchase; a later out-of-stock request overwrites it.
        /// </summary>
        private EvUsePowerUp sheduledEvent;
        
        void OnEnable() {
            EventManager.Subscribe<EvUsePowerUp>(OnUsePowerUp);
        }

        void OnDisable() {
            EventManager.Unsubscribe<EvUsePowerUp>(OnUsePowerUp);
        }

        private void OnUsePowerUp(EvUsePowerUp ev) {
            var count = EventManager.SyncBroadcast(new SyncConsumable(ev.settings.type)).count;
            if (count > 0) {
                UsePowerUp(ev);
            }
            else {
                var window = EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.BuyPowerUp)).window;
                if (window != null) {
                    sheduledEvent = ev;
                    var buyPowerUpWindow = window.GetComponent<BuyPowerUpWindow>();
                    buyPowerUpWindow.type = ev.settings.type;
                    buyPowerUpWindow.shopType = ShopType.InLevel;
                    // The listener reads sheduledEvent when the purchase completes, so it runs the
                    // latest stored request, not necessarily this one.
                    buyPowerUpWindow.onTransactionComplete.AddListener(
                        () => {
                            UsePowerUp(sheduledEvent);
                        });
                    // The no-power-up sound plays when the buy window opens, not when the purchase
                    // succeeds.
                    EventManager.Broadcast(new EvPlaySound(Sound.NoPowerUpAvailable));
                }
                else {
                    Debug.LogWarning("Buy power up window not found");
                }
            }
        }

        private static void UsePowerUp(EvUsePowerUp ev) {
            // The callback runs before the handler and regardless of whether the power-up ends up
            // executing.
            if (ev.onPowerUp != null) {
                ev.onPowerUp();
            }

            bool executed = false;
            switch (ev.settings.type) {
                case ConsumableType.Highlight:
                    // Each type maps to one synchronous field event whose executed flag decides
                    // whether the use is charged.
                    executed = EventManager.SyncBroadcast(new FieldEventHandlers.SyncHighlightBlocked()).executed;
                    break;
                case ConsumableType.Shuffle:
                    executed = EventManager.SyncBroadcast(new FieldEventHandlers.SyncShuffle(ev.reason)).executed;
                    break;
                case ConsumableType.Lightning:
                    executed = EventManager.SyncBroadcast(
                        new FieldEventHandlers.SyncLightning(
                            GameplaySettings.Instance.lightningPairsCount, MatchReason.Lightning)).executed;
                    break;
                case ConsumableType.Hint:
                    executed = EventManager.SyncBroadcast(
                        new FieldEventHandlers.SyncHint()).executed;
                    break;
                default:
                    Debug.LogError("Unknown power up type: " + ev.settings.type);
                    break;
            }

            // An unknown type leaves executed false, so nothing is spent.
            if (executed) {
                EventManager.Broadcast(new EvPlaySound(ev.settings.soundId));
                EventManager.Broadcast(
                    new EvSpendConsumable(ev.settings.type
                        , 1
                        , location: PlayerDataUpdateLocation.InLevel
                        , reason: PlayerDataUpdateReason.ItemUsed));
            }
        }
    }
}
