/*
 * Shows one tile set in the shop. Init must run before Start, because Start reads the stored tile
 * set. Start compares the owned count with the coin bundle size, works out a prorated price for
 * the missing part, and UpdateView then shows exactly one of three states: current, available or
 * unavailable. Consumable changes recompute availability, and tile-set selection events from any
 * element move the current mark. Buying spends coins and grants the missing count in the spend
 * callback.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.TileSetsShop
{
    public class TileSetsShopElement : MonoBehaviour
    {
        public UnityEventString tileSetTitle;
        public UnityEventString tileSetDesc;
        public UnityEventString tileSetPrice;
        public UnityEventObjectsArray tileSetProgressTextArgs;
        public UnityEventFloat tileSetProgress;

        public UnityEventBool currentTileSet;
        public UnityEventBool availableTileSet;
        public UnityEventBool unavailableTileSet;

        public Image tileSetImage;

        private TileSet tileSet;

        private bool current;
        private bool available;
        /// <summary>
        /// Set only in Start and left as is by later consumable changes, as is price.
        /// </summary>
        private int countToBuy;
        private int price;
        private int maxCount;
        
        private readonly ConsumableHelper consumableHelper = new ConsumableHelper(false);

        public void Init(TileSet tileSet, bool current)
        {
            this.tileSet = tileSet;
            this.current = current;
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvConsumableChanged>(OnConsumableChanged);
            EventManager.Subscribe<EvSetTileSetType>(OnSetTileSetType);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvConsumableChanged>(OnConsumableChanged);
            EventManager.Unsubscribe<EvSetTileSetType>(OnSetTileSetType);
        }

        private void Start()
        {
            var count = EventManager.SyncBroadcast(new SyncConsumable(tileSet.type)).count;
            var desc = EventManager.SyncBroadcast(new SyncBundleDesc(tileSet.type, ShopType.Default, ConsumableType.Coins)).desc;
            maxCount = desc.count;
            // A tile set counts as owned once the count reaches the bundle size; any surplus still
            // counts.
            available = count >= maxCount;

            tileSetTitle.Invoke(tileSet.title);
            tileSetDesc.Invoke(tileSet.description);
            tileSetImage.sprite = tileSet.icon;
            if (!available)
            {
                countToBuy = maxCount - count;
                // The price is prorated by the missing share and rounded up. For a bundle of 10
                // costing 95 with 3 owned, countToBuy is 7 and the price is ceil(66.5) = 67.
                price = Mathf.CeilToInt(countToBuy * (float)desc.price / maxCount);

                tileSetPrice.Invoke(price.ToString());
                tileSetProgress.Invoke(count / (float)maxCount);
                tileSetProgressTextArgs.Invoke(new object[] { count, maxCount });
            }

            UpdateView();
        }

        public void OnUnlockButtonClick()
        {
            // The tile set consumable is added only when SpendConsumable runs this callback, with
            // the countToBuy fixed in Start.
            consumableHelper.SpendConsumable(ConsumableType.Coins, price, false, PlayerDataUpdateReason.ItemBought,
                PlayerDataUpdateLocation.TileSetShop, () =>
                {
                    consumableHelper.AddConsumable(tileSet.type, countToBuy, false, PlayerDataUpdateReason.ItemBought, PlayerDataUpdateLocation.TileSetShop);
                });
        }

        public void OnSelectButtonClick()
        {
            // Every enabled element hears this broadcast, so all of them re-evaluate which one is
            // current.
            EventManager.Broadcast(new EvSetTileSetType(tileSet.type));
        }

        private void UpdateView()
        {
            // The three flags are mutually exclusive. A current tile set that is not owned shows
            // as unavailable.
            currentTileSet.Invoke(current && available);
            availableTileSet.Invoke(!current && available);
            unavailableTileSet.Invoke(!available);
        }

        private void OnConsumableChanged(EvConsumableChanged ev)
        {
            var count = EventManager.SyncBroadcast(new SyncConsumable(tileSet.type)).count;
            available = count >= maxCount;
            UpdateView();
        }

        private void OnSetTileSetType(EvSetTileSetType ev)
        {
            // Any broadcast type other than this element's own clears its current mark.
            current = ev.tileSetType == tileSet.type;
            UpdateView();
        }
    }
}
