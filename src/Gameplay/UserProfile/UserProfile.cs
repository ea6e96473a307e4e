/*
 * Keeps the player's local progress (levels, stars, story line, tutorial step, life timer, tile
 * set, pending consumable changes) in a UserData object stored as JSON in the Daltavik private
 * game state. Consumable balances are kept separately in Daltavik player data. Sync* events work
 * as requests: the caller broadcasts one, a handler here fills in its fields, and the caller reads
 * them back. Ev* events trigger changes, and most handlers that change UserData then call
 * SaveData. All handlers are hooked up in BecomeActive and unhooked in BecomeInactive.
 */
using System;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.LifeSystem;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.UI.Windows.MysteryBox;
using DaltavikGames.Unity;
using DaltavikGames.Unity.Base.SDK;
using UnityEngine;
using DaltavikGames.Unity.Extensions.Facebook;
using DaltavikGames.Unity.Helpers.IAPPackages;
using DaltavikGames.Unity.Json;
using Package = DaltavikGames.Unity.Helpers.IAPPackages.Package;
using IAPManager = DaltavikGames.Unity.IAPManager;

namespace Assets.Scripts.Gameplay.UserProfile
{
    /// <summary>
    /// Owns the current UserData and translates between game events, that object and the Daltavik
    /// player and game data.
    /// </summary>
    public class UserProfile : InitializedByEvent<EvInitUserData>
    {
        /// <summary>
        /// Replaced as a whole by UpdateState and by a progress reset, so other code should not
        /// keep its own reference to it.
        /// </summary>
        public UserData UserData { get; set; }

        /// <summary>
        /// Every subscription made here must have a matching removal in BecomeInactive. Otherwise a
        /// handler would stay attached to the static EventManager or the Daltavik singleton after
        /// this object goes inactive.
        /// </summary>
        protected override void BecomeActive()
        {
            EventManager.Subscribe<SyncLevelStats>(OnSyncLevelStats);
            EventManager.Subscribe<SyncConsumableId>(OnSyncConsumableId);
            EventManager.Subscribe<SyncConsumableType>(OnSyncConsumableType);
            EventManager.Subscribe<SyncConsumable>(OnSyncConsumable);
            EventManager.Subscribe<EvAddConsumable>(OnAddConsumable);
            EventManager.Subscribe<EvIapPurchased>(OnIapPurchased);
            EventManager.Subscribe<EvSpendConsumable>(OnSpendConsumable);
            EventManager.Subscribe<EvRemoveDelayedTransaction>(OnRemoveDelayedTransaction);
            EventManager.Subscribe<EvApplyDelayedConsumableChanges>(OnApplyDelayedConsumableChanges);
            EventManager.Subscribe<EvBuyConsumableBundle>(OnBuyConsumableBundle);
            EventManager.Subscribe<SyncBundleDesc>(OnSyncBundleDesc);
            EventManager.Subscribe<SyncShopEntries>(OnSyncShopEntries);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Subscribe<SyncMysteryBoxReceived>(OnSyncMysteryBoxReceived);
            EventManager.Subscribe<EvMysteryBoxOpened>(OnMysteryBoxOpened);
            EventManager.Subscribe<SyncStoryPointShown>(OnSyncStoryPointShown);
            EventManager.Subscribe<EvPromoteStoryLine>(OnPromoteStoryLine);
            EventManager.Subscribe<SyncStoryLineState>(OnSyncStoryLineState);
            EventManager.Subscribe<EvLifeTimerStarted>(OnLifeTimerStarted);
            EventManager.Subscribe<SyncLifeTimer>(OnSyncLifeTimer);
            EventManager.Subscribe<SyncResetPlayerProgress>(OnSyncResetPlayerProgress);
            EventManager.Subscribe<SyncCaseStarsStats>(OnSyncCaseStarsProgress);
            EventManager.Subscribe<SyncChapterStarsStats>(OnSyncChapterStarsProgress);
            EventManager.Subscribe<SyncChapterStats>(OnSyncChapterStats);
            EventManager.Subscribe<EvSetTileSetType>(OnSetTileSetType);
            EventManager.Subscribe<SyncCurrentTileSetType>(OnSyncTileSetType);
            EventManager.Subscribe<EvPromoteTutorialStep>(OnUpdateTutorialStep);
            EventManager.Subscribe<SyncTutorialStep>(OnSyncTutorialStep);
            EventManager.Subscribe<SyncUserID>(OnSyncUserID);
            DaltavikGames.Unity.Daltavik.Instance.OnPlayerDataUpdated += OnDaltavikPlayerDataUpdated;
            DaltavikGames.Unity.Daltavik.Instance.OnPlayerDataError += OnPlayerDataError;
            DaltavikGames.Unity.Daltavik.Instance.OnDaltavikGameDataError += OnDaltavikGameDataError;
            DaltavikGames.Unity.Daltavik.Instance.OnReward += OnDaltavikReward;

        }

        /// <summary>
        /// Mirrors BecomeActive one for one, including the four Daltavik delegate handlers.
        /// </summary>
        protected override void BecomeInactive()
        {
            EventManager.Unsubscribe<SyncLevelStats>(OnSyncLevelStats);
            EventManager.Unsubscribe<SyncConsumableId>(OnSyncConsumableId);
            EventManager.Unsubscribe<SyncConsumableType>(OnSyncConsumableType);
            EventManager.Unsubscribe<SyncConsumable>(OnSyncConsumable);
            EventManager.Unsubscribe<EvAddConsumable>(OnAddConsumable);
            EventManager.Unsubscribe<EvIapPurchased>(OnIapPurchased);
            EventManager.Unsubscribe<EvSpendConsumable>(OnSpendConsumable);
            EventManager.Unsubscribe<EvRemoveDelayedTransaction>(OnRemoveDelayedTransaction);
            EventManager.Unsubscribe<EvApplyDelayedConsumableChanges>(OnApplyDelayedConsumableChanges);
            EventManager.Unsubscribe<EvBuyConsumableBundle>(OnBuyConsumableBundle);
            EventManager.Unsubscribe<SyncBundleDesc>(OnSyncBundleDesc);
            EventManager.Unsubscribe<SyncShopEntries>(OnSyncShopEntries);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Unsubscribe<SyncMysteryBoxReceived>(OnSyncMysteryBoxReceived);
            EventManager.Unsubscribe<EvMysteryBoxOpened>(OnMysteryBoxOpened);
            EventManager.Unsubscribe<SyncStoryPointShown>(OnSyncStoryPointShown);
            EventManager.Unsubscribe<EvPromoteStoryLine>(OnPromoteStoryLine);
            EventManager.Unsubscribe<SyncStoryLineState>(OnSyncStoryLineState);
            EventManager.Unsubscribe<EvLifeTimerStarted>(OnLifeTimerStarted);
            EventManager.Unsubscribe<SyncLifeTimer>(OnSyncLifeTimer);
            EventManager.Unsubscribe<SyncResetPlayerProgress>(OnSyncResetPlayerProgress);
            EventManager.Unsubscribe<SyncCaseStarsStats>(OnSyncCaseStarsProgress);
            EventManager.Unsubscribe<SyncChapterStarsStats>(OnSyncChapterStarsProgress);
            EventManager.Unsubscribe<SyncChapterStats>(OnSyncChapterStats);
            EventManager.Unsubscribe<EvSetTileSetType>(OnSetTileSetType);
            EventManager.Unsubscribe<SyncCurrentTileSetType>(OnSyncTileSetType);
            EventManager.Unsubscribe<EvPromoteTutorialStep>(OnUpdateTutorialStep);
            EventManager.Unsubscribe<SyncTutorialStep>(OnSyncTutorialStep);
            EventManager.Unsubscribe<SyncUserID>(OnSyncUserID);
            DaltavikGames.Unity.Daltavik.Instance.OnPlayerDataUpdated -= OnDaltavikPlayerDataUpdated;
            DaltavikGames.Unity.Daltavik.Instance.OnPlayerDataError -= OnPlayerDataError;
            DaltavikGames.Unity.Daltavik.Instance.OnDaltavikGameDataError -= OnDaltavikGameDataError;
            DaltavikGames.Unity.Daltavik.Instance.OnReward -= OnDaltavikReward;
        }

        /// <summary>
        /// Loads UserData from the stored private state. Escaped quotes are unescaped first so the
        /// string parses as plain JSON. If the stored state is empty, or parsing leaves UserData
        /// null, a fresh UserData is created and passed to SaveData.
        /// </summary>
        protected override void UpdateState()
        {
            var privateState = DaltavikGames.Unity.Daltavik.Instance.GetPrivateGameState();
            if (!string.IsNullOrEmpty(privateState))
            {
                try
                {
                    // For example, a stored value such as {\"a\":1} becomes {"a":1} before it is
                    // handed to the JSON parser.
                    privateState = privateState.Replace("\\\"", "\"");
                    UserData = JsonHelper.getObjectFromJson<UserData>(privateState);
                }
                catch (Exception e)
                {
                    LogUtils.LogError(string.Format("UpdateState Message:\n{0}", e.Message));
                    LogUtils.LogError(string.Format("UpdateState StackTrace:\n{0}", e.StackTrace));
                    LogUtils.LogError(string.Format("UpdateState game state:\n{0}", privateState));
                    // On a parse error the raw state is logged and an error window is requested.
                    // If UserData was null before, the null check below still replaces it with a
                    // new profile.
                    EventManager.Broadcast(new EvShowErrorWindow(ErrorCode.ParseGameStateError));
                }
            }

            // This runs after both the success and the failure path, so UserData is non-null once
            // UpdateState returns.
            if (UserData == null)
            {
                UserData = new UserData();
                SaveData();
            }
        }

        /// <summary>
        /// Writes to Daltavik only when UserData reports unsaved changes. Handlers may therefore
        /// call it after reads without causing a write every time.
        /// </summary>
        public void SaveData()
        {
            if (!UserData.IsDirty())
            {
                return;
            }

            // The dirty flag is cleared before serialising. This keeps the flag out of the saved
            // snapshot's pending state and stops a repeat call from writing the same data again.
            UserData.ResetDirty();
            var privateState = JsonHelper.getJSONFromObject(UserData);
            DaltavikGames.Unity.Daltavik.Instance.SetPrivateGameState(privateState);
            LogUtils.LogInfo("Save User Data" + privateState);
        }

        /// <summary>
        /// Reports the stored life timer start, capped at the current real time. For example, if
        /// now is 1000 and the stored value is 1200, the reported value is 1000, so a saved time is
        /// never in the future.
        /// </summary>
        private void OnSyncLifeTimer(SyncLifeTimer ev)
        {
            ev.savedTime = Math.Min(GlobalTimer.GetCurentTime(TimerType.RealLogic), UserData.LifeTimerSavedTime);
        }

        /// <summary>
        /// Saves the start time back-dated by the time already elapsed. For example, now 5000 and
        /// elapsed 300 store 4700, so a later sync can rebuild the same progress.
        /// </summary>
        private void OnLifeTimerStarted(EvLifeTimerStarted ev)
        {
            UserData.LifeTimerSavedTime = GlobalTimer.GetCurentTime(TimerType.RealLogic) - ev.elapsedTime;
            SaveData();
        }

        private void OnSetTileSetType(EvSetTileSetType ev)
        {
            UserData.CurrentTileSetType = ev.tileSetType;
            SaveData();
        }

        /// <summary>
        /// Returns the chosen tile set only if it is a tile set and the player owns at least the
        /// amount that the default shop's coin bundle grants. Otherwise it falls back to TileSet01.
        /// </summary>
        private void OnSyncTileSetType(SyncCurrentTileSetType ev)
        {
            var isPurchased = false;
            if (ConsumableSettings.IsTileSet(UserData.CurrentTileSetType))
            {
                var itemCount = GetConsumableCount(UserData.CurrentTileSetType);
                // The required count is the item amount of the matching coin-priced bundle. For
                // example, owning 1 while the bundle gives 1 keeps the chosen set.
                var requiredCount = EventManager.SyncBroadcast(new SyncBundleDesc(UserData.CurrentTileSetType, ShopType.Default, ConsumableType.Coins)).desc.count;
                isPurchased = itemCount >= requiredCount;
            }

            ev.tileSetType = isPurchased ? UserData.CurrentTileSetType : ConsumableType.TileSet01;
        }

        private void OnSyncCaseStarsProgress(SyncCaseStarsStats ev)
        {
            ev.starsCount = UserData.GetCaseEarnedStars(ev.caseId);
        }

        /// <summary>
        /// Reads stars for a chapter, then calls SaveData. That call writes only if the read marked
        /// UserData dirty.
        /// </summary>
        private void OnSyncChapterStarsProgress(SyncChapterStarsStats ev)
        {
            ev.starsCount = UserData.GetChapterEarnedStars(ev.caseId, ev.chapterId);
            SaveData();
        }

        private void OnSyncChapterStats(SyncChapterStats ev)
        {
            ev.stats = UserData.GetChapterStats(ev.caseId, ev.chapterId);
            SaveData();
        }

        /// <summary>
        /// Fills level stats plus two visibility flags, based on the highest available level for
        /// that level id. Both flags are forced false while the unlock-levels cheat is active.
        /// </summary>
        private void OnSyncLevelStats(SyncLevelStats ev)
        {
            ev.levelStats = UserData.GetLevelStats(ev.levelId);
            var maxLevelID = UserData.MaxAvaialbleLevel(ev.levelId);
            var unlockedLevels = EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatUnlockLevels)).active;
            // With a maximum available level of 5, level 6 is locked but not unknown, while level
            // 7 is both locked and unknown.
            ev.locked = !unlockedLevels && maxLevelID < ev.levelId.Index;
            ev.unknown = !unlockedLevels && maxLevelID < ev.levelId.Index - 1;
        }

        /// <summary>
        /// Only successful completions are recorded. A failed attempt changes nothing and
        /// broadcasts nothing.
        /// </summary>
        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            if (!ev.failed)
            {
                UserData.UpdateLevelStats(ev.id, ev.stats);
                SaveData();
                EventManager.Broadcast(new EvLevelStatsChanged(ev.id, ev.stats));
            }
        }

        /// <summary>
        /// Reads the flag from the level's stored stats, so a level without stats reports whatever
        /// GetLevelStats returns by default.
        /// </summary>
        private void OnSyncMysteryBoxReceived(SyncMysteryBoxReceived ev)
        {
            var levelStats = UserData.GetLevelStats(ev.levelId);
            ev.mysteryBoxReceived = levelStats.mysteryBoxReceived;
        }

        private void OnMysteryBoxOpened(EvMysteryBoxOpened ev)
        {
            UserData.SetMysteryBoxOpened(ev.levelId);
            SaveData();
        }

        /// <summary>
        /// Looks up the id by name, then reads the wallet for currencies or the inventory for
        /// items. A negative balance is reported as 0.
        /// </summary>
        private static int GetConsumableCount(ConsumableType type)
        {
            var id = GetConsumableId(type);
            return Mathf.Max(ConsumableSettings.IsCurrency(type)
                                 ? DaltavikGames.Unity.Daltavik.PlayerData.GetCurrencyBalance(id)
                                 : DaltavikGames.Unity.Daltavik.PlayerData.GetItemAmount(id), 0);
        }

        private static void OnSyncConsumable(SyncConsumable ev)
        {
            ev.count = GetConsumableCount(ev.type);
        }

        /// <summary>
        /// Grants every item in the purchased package. An item's Type of "CURRENCY" selects the
        /// currency lookup, and any other value selects the item lookup. Id and value are parsed as
        /// integers, so a non-numeric value throws.
        /// </summary>
        private static void OnIapPurchased(EvIapPurchased ev)
        {
            var package = DaltavikGames.Unity.Daltavik.Instance.GetPackagesAndPromotions().GetPackageById(ev.product.definition.id);
            foreach (var item in package.Items)
            {
                var id = int.Parse(item.Id);
                var type = GetConsumableType(id, item.Type == "CURRENCY");
                AddConsumable(id, type, int.Parse(item.GetRealValue()), PlayerDataUpdateReason.IAP, PlayerDataUpdateLocation.IAPScreen);
            }
        }

        private static void OnSyncConsumableType(SyncConsumableType ev)
        {
            ev.type = GetConsumableType(ev.consumbaleId, ev.isCurrency);
        }

        /// <summary>
        /// Maps a Daltavik id back to the enum by parsing the matching entry's Name. An id absent
        /// from the game data gives ConsumableType.None.
        /// </summary>
        private static ConsumableType GetConsumableType(int consumableId, bool isCurrency)
        {
            if (isCurrency)
            {
                var currency = DaltavikGames.Unity.Daltavik.GameData.Currencies.FirstOrDefault(c => c.Id == consumableId);
                return (currency == null) ? ConsumableType.None : currency.Name.Parse<ConsumableType>();
            }

            var item = DaltavikGames.Unity.Daltavik.GameData.Items.FirstOrDefault(i => i.Id == consumableId);
            return (item == null) ? ConsumableType.None : item.Name.Parse<ConsumableType>();
        }

        /// <summary>
        /// A delayed add is only recorded in UserData and saved. The wallet or inventory is
        /// untouched until EvApplyDelayedConsumableChanges applies it.
        /// </summary>
        private void OnAddConsumable(EvAddConsumable ev)
        {
            if (ev.delayed)
            {
                UserData.AddDelayedTransaction(ev.type, ev.count, ev.reason, ev.location);
                SaveData();
            }
            else
            {
                var id = GetConsumableId(ev.type);
                AddConsumable(id, ev.type, ev.count, ev.reason, ev.location);
            }
        }

        private static void OnSyncConsumableId(SyncConsumableId ev)
        {
            ev.consumableId = GetConsumableId(ev.type);
        }

        /// <summary>
        /// Inverse of GetConsumableType: finds the entry whose Name equals the enum name and
        /// returns its id, or -1 when there is none.
        /// </summary>
        private static int GetConsumableId(ConsumableType type)
        {
            if (ConsumableSettings.IsCurrency(type))
            {
                var currency = DaltavikGames.Unity.Daltavik.GameData.Currencies.FirstOrDefault(c => c.Name == type.ToString());
                return (currency == null) ? -1 : currency.Id;
            }

            var item = DaltavikGames.Unity.Daltavik.GameData.Items.FirstOrDefault(i => i.Name == type.ToString());
            return (item == null) ? -1 : item.Id;
        }

        /// <summary>
        /// After adding, count is replaced with the resulting balance. The broadcast therefore
        /// carries the new total rather than the amount added: having 10 and adding 5 broadcasts
        /// 15.
        /// </summary>
        private static void AddConsumable(int consumableId, ConsumableType type, int count, PlayerDataUpdateReason reason, PlayerDataUpdateLocation location)
        {

            if (ConsumableSettings.IsCurrency(type))
            {
                DaltavikGames.Unity.Daltavik.PlayerData.Wallet.Add(consumableId, count, reason.ConvertIdToSentence(), location.ConvertIdToSentence());
                count = DaltavikGames.Unity.Daltavik.PlayerData.GetCurrencyBalance(consumableId);
            }
            else
            {
                DaltavikGames.Unity.Daltavik.PlayerData.Inventory.Add(consumableId, count, reason.ConvertIdToSentence(), location.ConvertIdToSentence());
                count = DaltavikGames.Unity.Daltavik.PlayerData.GetItemAmount(consumableId);
            }

            EventManager.Broadcast(new EvConsumableAdded(type, count, reason, location));
        }

        /// <summary>
        /// Spends only if the current balance, reduced by pending delayed spends, covers the
        /// request. Otherwise it opens the "not enough" window configured for that consumable.
        /// </summary>
        private void OnSpendConsumable(EvSpendConsumable ev)
        {

            // Only negative delayed entries are summed, because Math.Min(count, 0) turns gains
            // into 0. For example, 100 coins with a pending -30 and a pending +50 gives 70, so a
            // spend of 80 is refused.
            var count = EventManager.SyncBroadcast(new SyncConsumable(ev.type)).count + UserData.DelayedTransactions.Where(t => t.type == ev.type).Sum(t => Math.Min(t.count, 0));
            if (count >= ev.count)

            {
                // The callback runs before the balance changes, whether the spend is immediate or
                // delayed.
                if (ev.onSpendConsumable != null)
                {
                    ev.onSpendConsumable();
                }

                if (ev.delayed)
                {
                    // The spend is stored as a negative amount. That sign is what lets the
                    // availability check above and OnApplyDelayedConsumableChanges tell it apart
                    // from a delayed gain.
                    UserData.AddDelayedTransaction(ev.type, -ev.count, ev.reason, ev.location);
                    EventManager.Broadcast(new EvDelayedTransactionAdded(ev.type));
                    SaveData();
                }
                else
                {
                    SpendConsumable(ev.type, ev.count, ev.reason, ev.location);
                }
            }
            else
            {
                var settings = GameplaySettings.Instance.GetConsumableSettings(ev.type);
                EventManager.SyncBroadcast(new SyncOpenWindow(settings.notEnoughWindowID));
            }
        }

        /// <summary>
        /// Subtracts directly without checking the balance, so callers must check first. Unlike
        /// AddConsumable, the broadcast carries the amount spent, not the resulting total.
        /// </summary>
        private static void SpendConsumable(ConsumableType type, int count, PlayerDataUpdateReason reason, PlayerDataUpdateLocation location)
        {
            var id = GetConsumableId(type);
            if (ConsumableSettings.IsCurrency(type))
            {
                DaltavikGames.Unity.Daltavik.PlayerData.Wallet.Subtract(id, count, reason.ConvertIdToSentence(), location.ConvertIdToSentence());
            }
            else
            {
                DaltavikGames.Unity.Daltavik.PlayerData.Inventory.Subtract(id, count, reason.ConvertIdToSentence(), location.ConvertIdToSentence());
            }

            EventManager.Broadcast(new EvConsumableSpent(type, count, reason, location));
        }

        /// <summary>
        /// Removal is keyed only by reason and location, not by consumable type.
        /// </summary>
        private void OnRemoveDelayedTransaction(EvRemoveDelayedTransaction ev)
        {
            UserData.RemoveDelayedTransaction(ev.reason, ev.location);
            SaveData();
        }

        /// <summary>
        /// Replays each pending entry against Daltavik in stored order. Positive amounts are added,
        /// and zero or negative amounts are spent as their absolute value.
        /// </summary>
        private void OnApplyDelayedConsumableChanges(EvApplyDelayedConsumableChanges ev)
        {
            if (UserData.DelayedTransactions != null && UserData.DelayedTransactions.Any())
            {
                foreach (var c in UserData.DelayedTransactions)
                {
                    LogUtils.LogInfo("ApplyDelayedConsumableChanges " + c.type + " " + c.count + " " + c.reason );
                    if (c.count > 0)
                    {
                        var id = GetConsumableId(c.type);
                        AddConsumable(id, c.type, c.count, c.reason, c.location);
                    }
                    else
                    {
                        SpendConsumable(c.type, -c.count, c.reason, c.location);
                    }
                }


                // The list is cleared only after the loop. Clearing while iterating would break
                // the foreach, and clearing before would drop the entries.
                UserData.ClearDelayedTransaction();
                SaveData();
            }
        }

        /// <summary>
        /// Checks the single price picked by the ordering below against the balance in its
        /// currency. Then it either buys the whole bundle through Daltavik or opens the "not
        /// enough" window for that price's currency.
        /// </summary>
        private static void OnBuyConsumableBundle(EvBuyConsumableBundle ev)
        {
            var bundle = DaltavikGames.Unity.Daltavik.GameData.GetBundle(ev.bundleId);
            foreach (var price in bundle.Prices.OrderBy(p => DaltavikGames.Unity.Daltavik.PlayerData.GetCurrencyBalance(p.CurrencyId) >= p.Value).Take(1))   // once: a price the player can't pay comes first, else the bundle is bought
            {
                int count = DaltavikGames.Unity.Daltavik.PlayerData.GetCurrencyBalance(price.CurrencyId);
                if (count >= price.Value)
                {

                    Debug.LogWarning("On buy consumable " + ev.onBuyConsumable);

                    if (ev.onBuyConsumable != null)
                    {
                        // As with spending, the callback runs before the purchase is sent.
                        ev.onBuyConsumable();

                    }

                    DaltavikGames.Unity.Daltavik.PlayerData.BuyBundle(ev.bundleId, ev.reason.ConvertIdToSentence(), ev.location.ConvertIdToSentence());
                }
                else
                {
                    // The currency id is mapped back to a ConsumableType so that the matching
                    // settings, and their window id, can be found.
                    var settings = GameplaySettings.Instance.GetConsumableSettings(GetConsumableType(price.CurrencyId, true));
                    EventManager.SyncBroadcast(new SyncOpenWindow(settings.notEnoughWindowID));
                }
            }
        }

        /// <summary>
        /// Finds the shop tab whose name equals the shop type's enum name and returns its entry
        /// labels, parsed as consumable types and ordered by Position. If no tab matches, entries
        /// is left unchanged.
        /// </summary>
        private static void OnSyncShopEntries(SyncShopEntries ev)
        {
            var tab = DaltavikGames.Unity.Daltavik.GameData.Shop.Tabs.FirstOrDefault(t => t.Name == ev.shopType.ToString());
            if (tab != null)
            {
                ev.entries = tab.Entries.OrderBy(e => e.Position).Select(e => e.Label.Parse<ConsumableType>()).ToArray();
            }
        }

        /// <summary>
        /// Picks the first entry labelled with the requested type whose bundle's first price is in
        /// the requested currency. Only the first price and first item of that bundle are used for
        /// the description. If nothing matches, desc is left unchanged.
        /// </summary>
        private static void OnSyncBundleDesc(SyncBundleDesc ev)
        {
            var tab = DaltavikGames.Unity.Daltavik.GameData.Shop.Tabs.FirstOrDefault(t => t.Name == ev.shopType.ToString());
            if (tab != null)
            {
                var entries = tab.Entries.Where(e => e.Label == ev.type.ToString()).ToArray();
                var priceType = GetConsumableId(ev.priceType);
                foreach (var entry in entries)
                {
                    var bundle = DaltavikGames.Unity.Daltavik.GameData.GetBundle(entry.BundleId);
                    if (bundle != null && bundle.Prices[0].CurrencyId == priceType)
                    {
                        ev.desc = new BundleDesc(bundle.Id, bundle.Prices[0].Value, bundle.Items[0].Amount);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only signals that balances changed. Listeners must query counts again, because the
        /// update details are not forwarded.
        /// </summary>
        private static void OnDaltavikPlayerDataUpdated(string reason, PlayerDataUpdatedData updateddata)
        {
            Debug.LogWarning("OnDaltavikPlayerDataUpdated" );
            EventManager.Broadcast(new EvConsumableChanged());
        }

        private static void OnPlayerDataError(DaltavikErrorMessage errormessage)
        {
            Debug.LogError(errormessage.name + ": " + errormessage.message);
        }

        private static void OnDaltavikGameDataError(DaltavikErrorMessage errormessage)
        {
            Debug.LogError(errormessage.name + ": " + errormessage.message);
        }

        /// <summary>
        /// Stores the step as given, with no check that it moves forward.
        /// </summary>
        private void OnUpdateTutorialStep(EvPromoteTutorialStep ev)
        {
            UserData.CurrentTutorialStep = ev.stepIndex;
            SaveData();
        }

        private void OnSyncTutorialStep(SyncTutorialStep ev)
        {
            ev.stepIndex = UserData.CurrentTutorialStep;
        }

        private void OnSyncStoryPointShown(SyncStoryPointShown ev)
        {
            ev.shown = UserData.IsStoryPointShown(ev.id);
        }

        /// <summary>
        /// Reads the chapter's story line state, then calls SaveData, which writes only if the read
        /// changed UserData.
        /// </summary>
        private void OnSyncStoryLineState(SyncStoryLineState ev)
        {
            var chapterStats = UserData.GetChapterStats(ev.caseId, ev.chapterId);
            ev.state = chapterStats.storyLineState;
            SaveData();
        }

        /// <summary>
        /// The case and chapter are taken from the state's own story point, so the state decides
        /// which chapter entry is updated.
        /// </summary>
        private void OnPromoteStoryLine(EvPromoteStoryLine ev)
        {
            UserData.ChangeStoryLineState(ev.state.storyPoint.CaseId, ev.state.storyPoint.ChapterId, ev.state);
            LogUtils.LogTraceGreen("OnPromoteStoryLine "+ev.state);
            SaveData();
        }

        private void OnSyncUserID(SyncUserID ev)
        {
            ev.userId = DaltavikGames.Unity.Daltavik.Instance.GetDaltavikUserId();
        }

        /// <summary>
        /// Replaces local progress and saves it before resetting Daltavik player data. success is
        /// set to true without checking either step.
        /// </summary>
        private void OnSyncResetPlayerProgress(SyncResetPlayerProgress ev)
        {
            UserData = new UserData();
            SaveData();
            DaltavikGames.Unity.Daltavik.Instance.ResetPlayerData();
            ev.success = true;
        }

        /// <summary>
        /// Credits the push notification reward straight to the wallet. No EvConsumableAdded is
        /// broadcast here.
        /// </summary>
        static void OnDaltavikReward(PushNotificationRewardResponse rewardResponse)
        {
            DaltavikGames.Unity.Daltavik.PlayerData.Wallet.Add(rewardResponse.data.eventData.currencyId, rewardResponse.data.eventData.reward, PlayerDataUpdateReason.EventReward.ConvertIdToSentence(), PlayerDataUpdateLocation.PushNotification.ConvertIdToSentence());
        }
    }
}
