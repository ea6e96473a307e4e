/*
 * Cheat toggles for debugging, plus a helper for consumable transactions. Cheat flags live in the
 * Cheats dictionary. CheatsActions reads a flag with a synchronous SyncCheatState query and writes
 * the inverted value back with EvUpdateCheat, after which Cheats broadcasts EvCheatsChanged. While
 * enabled, Cheats also checks keys and touches on each update to open the cheats window or end the
 * level. The other CheatsActions methods broadcast gift, level-result and progress-reset events.
 * ConsumableHelper wraps spend and bundle-buy events in a single pending transaction, whose
 * completion callback fires either at once or on the next EvConsumableChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Utils.RemoteLogger;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.UserProfile
{
    /// <summary>
    /// Carries the new value for one cheat; Cheats stores it and announces EvCheatsChanged.
    /// </summary>
    public struct EvUpdateCheat
    {
        public readonly CheatId id;
        public bool active;

        public EvUpdateCheat(CheatId id, bool active)
        {
            this.id = id;
            this.active = active;
        }
    }

    /// <summary>
    /// A class rather than a struct, so the value OnSyncCheatState writes into active is visible
    /// through the caller's reference; active stays false when no value was ever stored for the id.
    /// </summary>
    public class SyncCheatState
    {
        public readonly CheatId id;
        public bool active;

        public SyncCheatState(CheatId id)
        {
            this.id = id;
        }
    }

    public class Cheats : MonoBehaviour
    {
        /// <summary>
        /// Only cheats that have been set at least once have an entry, and a missing id reads as
        /// inactive.
        /// </summary>
        private readonly Dictionary<CheatId, bool> cheatStates = new Dictionary<CheatId, bool>();

        private void Awake()
        {
            Destroy(this);
        }

        private void OnEnable()
        {
            EventManager.Subscribe<SyncCheatState>(OnSyncCheatState);
            EventManager.Subscribe<EvUpdateCheat>(OnUpdateCheat);
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<SyncCheatState>(OnSyncCheatState);
            EventManager.Unsubscribe<EvUpdateCheat>(OnUpdateCheat);
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        private void OnUpdateCheat(EvUpdateCheat ev)
        {
            // The indexer adds or overwrites, so repeated updates for one id keep only the latest
            // value.
            cheatStates[ev.id] = ev.active;
            EventManager.Broadcast(new EvCheatsChanged());
        }

        private void OnSyncCheatState(SyncCheatState ev)
        {
            bool active;
            if (cheatStates.TryGetValue(ev.id, out active))
            {
                ev.active = active;
            }
        }

        private static void OnUpdate(EvUpdate ev)
        {
            // F11 or F8, or a five-finger touch where any finger lifts this frame, opens the
            // cheats window. F9 and F10 are checked only when that did not fire, so at most one
            // action happens per frame.
            if (Input.GetKeyUp(KeyCode.F11) || Input.GetKeyUp(KeyCode.F8) || (Input.touchCount == 5 && Input.touches.Any(x => x.phase == TouchPhase.Ended)))
            {
                EventManager.SyncBroadcast(new SyncOpenWindow(WindowID.CheatsWindow));
            }
            else if (Input.GetKeyUp(KeyCode.F9))
            {
                EventManager.Broadcast(new EvLevelGoalReached(true));
            }
            else if (Input.GetKeyUp(KeyCode.F10))
            {
                EventManager.Broadcast(new EvLevelGoalReached(false));
            }
        }
    }

    public class CheatsActions : MonoBehaviour
    {
        public void RepeatStoryPoints()
        {
            ToggleCheat(CheatId.CheatRepeatStoryPoints);
        }

        public void UnlockLevels()
        {
            ToggleCheat(CheatId.CheatUnlockLevels);
        }

        public void UnlockDoors()
        {
            ToggleCheat(CheatId.CheatUnlockDoor);
        }

        public void UnlockFeatures()
        {
            ToggleCheat(CheatId.CheatUnlockFeatures);
        }

        public void ToggleFps(int value)
        {
            Application.targetFrameRate = value;
        }

        private static void ToggleCheat(CheatId id)
        {
            // Example: with no stored value the query returns active false, so the cheat is set to
            // true; a second call reads true and sets false.
            var ev = EventManager.SyncBroadcast(new SyncCheatState(id));
            EventManager.Broadcast(new EvUpdateCheat(id, !ev.active));
        }

        public void ResetPlayerProgress()
        {
            // Reloads only if the reset reports success. The scene loaded is the SceneName whose
            // name matches the active scene, or the enum's default value when none matches.
            var ev = EventManager.SyncBroadcast(new SyncResetPlayerProgress());
            if (ev.success)
            {
                var activeSceneName = SceneManager.GetActiveScene().name;
                SceneLoader.StartLoadScene(
                    EnumUtils.GetValues<SceneName>().FirstOrDefault(x => x.ToString() == activeSceneName));
            }
        }

        public void ToggleComboController()
        {
            var comboController = FindObjectOfType<ComboController>();
            // Flips the flag directly on the first ComboController found rather than through an
            // event.
            comboController.resetMultiplierToOneOnTimerComplete = !comboController.resetMultiplierToOneOnTimerComplete;
        }

        public void ToggleRemoteStatistics()
        {
            EventManager.Broadcast(new EvToggleRemoteStatistics());
        }

        public void CompleteLevelWithVictory()
        {
            EventManager.Broadcast(new EvLevelGoalReached(true));
        }

        public void CompleteLevelWithFailure()
        {
            EventManager.Broadcast(new EvLevelGoalReached(false));
        }

        public void AddKey()
        {
            AddConsumable(ConsumableType.Keys, 1);
        }

        public void AddCoins(int count)
        {
            AddConsumable(ConsumableType.Coins, count);
        }

        public void AddLightning(int count)
        {
            AddConsumable(ConsumableType.Lightning, count);
        }

        public void AddShuffle(int count)
        {
            AddConsumable(ConsumableType.Shuffle, count);
        }

        public void AddHint(int count)
        {
            AddConsumable(ConsumableType.Hint, count);
        }

        public void AddHighlight(int count)
        {
            AddConsumable(ConsumableType.Highlight, count);
        }

        public void AddTileSet01(int count)
        {
            AddConsumable(ConsumableType.TileSet01, count);
        }

        public void AddTileSet02(int count)
        {
            AddConsumable(ConsumableType.TileSet02, count);
        }

        public void AddTileSet03(int count)
        {
            AddConsumable(ConsumableType.TileSet03, count);
        }

        public void AddTileSet04(int count)
        {
            AddConsumable(ConsumableType.TileSet04, count);
        }

        public void AddTileSet05(int count)
        {
            AddConsumable(ConsumableType.TileSet05, count);
        }

        public void AddTileSet06(int count)
        {
            AddConsumable(ConsumableType.TileSet06, count);
        }

        private static void AddConsumable(ConsumableType type, int count)
        {
            // Every cheat grant is a non-delayed add, tagged as a Gift from the Cheat location.
            EventManager.Broadcast(new EvAddConsumable(type, count, false, PlayerDataUpdateReason.Gift,
                PlayerDataUpdateLocation.Cheat));
        }
    }

    /// <summary>
    /// Allows one transaction at a time: TryStartTransaction refuses new calls while
    /// transactionStarted is set, and the stored callback belongs to that one transaction.
    /// </summary>
    public class ConsumableHelper
    {
        /// <summary>
        /// When false, a finished transaction leaves transactionStarted set, so later spend or buy
        /// calls are refused until Reset is called.
        /// </summary>
        private readonly bool resetTransactionOnCompletion;
        private bool transactionStarted;
        /// <summary>
        /// Set by the callback passed inside the broadcast event; if it is still false when
        /// Broadcast returns, TryResetTransaction drops the transaction.
        /// </summary>
        private bool purchaseStarted;
        private UnityEngine.Events.UnityAction onTransactionCompleted;

        public ConsumableHelper(bool resetTransactionOnCompletion = true)
        {
            this.resetTransactionOnCompletion = resetTransactionOnCompletion;
        }
        
        public void BuyBundle(int bundleId, PlayerDataUpdateReason reason, PlayerDataUpdateLocation location, UnityEngine.Events.UnityAction OnTransactionCompleted)
        {
            if (TryStartTransaction(OnTransactionCompleted))
            {
                Debug.LogWarning("EvBuyConsumableBundle");
                // Bundle purchases pass false, so completion waits for the next
                // EvConsumableChanged.
                EventManager.Broadcast(new EvBuyConsumableBundle(bundleId, reason, location, () => OnTransactionStarted(false)));
                // If nothing ran the callback during the broadcast, the state and callback are
                // cleared and onTransactionCompleted never fires.
                TryResetTransaction();
            }
        }

        public void SpendConsumable(ConsumableType type, int count, bool delayed = false, PlayerDataUpdateReason reason = default, PlayerDataUpdateLocation location = default, UnityEngine.Events.UnityAction onSuccessCallback = null)
        {
            if (TryStartTransaction(onSuccessCallback))
            {
                // delayed is forwarded to the callback. True completes the transaction as soon as
                // the callback runs; false waits for the next consumable change.
                EventManager.Broadcast(new EvSpendConsumable(type, count, delayed, reason, location, () => OnTransactionStarted(delayed)));
                TryResetTransaction();
            }
        }
        bool TryStartTransaction(UnityEngine.Events.UnityAction onTransactionCompleted)
        {
            if (transactionStarted)
            {
                return false;
            }
            transactionStarted = true;
            purchaseStarted = false;
            // Replaces any earlier callback. A null callback is allowed and is skipped in
            // CompleteTransaction.
            this.onTransactionCompleted = onTransactionCompleted;
            return true;
        }

        private void OnTransactionStarted(bool delayed)
        {
            Debug.LogWarning("OnTransactionStarted");
            purchaseStarted = true;
            if (delayed)
            {
                CompleteTransaction();
            }
            else
            {
                // OnConsumableChanged unsubscribes itself, so only the first change after the
                // callback completes the transaction.
                EventManager.Subscribe<EvConsumableChanged>(OnConsumableChanged);
            }
        }

        private void CompleteTransaction()
        {
            if (onTransactionCompleted != null)
            {
                onTransactionCompleted();
                // Cleared after the call so the same callback cannot run twice.
                onTransactionCompleted = null;
            }

            if (resetTransactionOnCompletion)
            {
                transactionStarted = false;
                purchaseStarted = false;
            }
        }

        private void TryResetTransaction()
        {
            if (!purchaseStarted)
            {
                Reset();
            }
        }

        public void AddConsumable(ConsumableType type, int count, bool delayed = false, PlayerDataUpdateReason reason = default, PlayerDataUpdateLocation location = default)
        {
            // Not part of the transaction flow: broadcasts directly and never touches
            // transactionStarted or the stored callback.
            EventManager.Broadcast(new EvAddConsumable(type, count, delayed, reason, location));
        }

        private void OnConsumableChanged(EvConsumableChanged ev)
        {
            EventManager.Unsubscribe<EvConsumableChanged>(OnConsumableChanged);

            CompleteTransaction();
        }

        /// <summary>
        /// Public so callers can free the helper, for example after a completion when
        /// resetTransactionOnCompletion is false.
        /// </summary>
        public void Reset()
        {
            transactionStarted = false;
            purchaseStarted = false;
            onTransactionCompleted = null;
        }
    }
}
