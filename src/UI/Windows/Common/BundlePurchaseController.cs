/*
 * Base for windows that sell a bundle of one consumable priced in currencyType, with
 * auxCurrencyType able to cover a shortfall. Start uses synchronous broadcasts to fetch one bundle
 * description per currency, then refreshes the view. UpdateView pushes counts, prices and which
 * buy button applies through Unity events. Buying with the aux currency first spends aux, credits
 * exactly the missing base currency, then runs the normal base purchase. Completion of that
 * purchase refreshes the view and fires onTransactionComplete.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.Windows.Common
{
    /// <summary>
    /// Immutable bundle descriptor. PriceForMissingCurrency treats a bundleId of 0 as no aux
    /// bundle.
    /// </summary>
    public struct BundleDesc
    {
        public readonly int bundleId;
        public readonly int price;
        public readonly int count;

        public BundleDesc(int bundleId, int price, int count)
        {
            this.bundleId = bundleId;
            this.price = price;
            this.count = count;
        }
    }

    public class BundlePurchaseController : MonoBehaviour
    {
        public ConsumableType type;
        public ConsumableType currencyType;
        public ConsumableType auxCurrencyType;
        public PlayerDataUpdateLocation location;
        public ShopType shopType;
        public UnityEventString bundleItem1Count;    
        public UnityEventString bundlePriceForBaseCurrency;        
        public UnityEventString bundlePriceFoxAuxCurrency;        
        public UnityEventObjectsArray missingCurrencyCount;
        public UnityEventString currencyCount;        
        public UnityEventBool purchaseForBaseCurrencyAvailable;
        public UnityEventBool purchaseForAuxCurrencyAvailable;
        public UnityEvent onTransactionComplete;

        protected BundleDesc bundleDescForBaseCurrency;                   
        protected BundleDesc bundleDescForAuxCurrency;                   
        /// <summary>
        /// One helper is shared by both purchase paths; it is reset before being reused inside the
        /// aux-spend callback.
        /// </summary>
        protected readonly ConsumableHelper consumableHelper = new ConsumableHelper(false);

        private void Start()
        {
            // Both descriptors must be fetched before UpdateView, which reads them.
            bundleDescForBaseCurrency = EventManager.SyncBroadcast(new SyncBundleDesc(type, shopType, currencyType)).desc;
            bundleDescForAuxCurrency = EventManager.SyncBroadcast(new SyncBundleDesc(type, shopType, auxCurrencyType)).desc;
            UpdateView();
        }

        public void BuyBundle()
        {
            Debug.LogWarning("BuyBundle");
            consumableHelper.BuyBundle(bundleDescForBaseCurrency.bundleId, PlayerDataUpdateReason.ItemBought, location, OnTransactionCompleted);
        }

        public void BuyWithAuxCurrency()
        {
            // Both values are read once, up front, so the callback credits the same shortfall that
            // was priced.
            var priceForMissingCurrency = PriceForMissingCurrency;
            var missingCurrency = MissingCurrencyCount;
            // A price of 0 covers three cases: no aux bundle, a base price of 0 or below, or
            // nothing missing. In each case the base purchase runs directly.
            if (priceForMissingCurrency > 0)
            {
                consumableHelper.SpendConsumable
                (
                    auxCurrencyType,
                    priceForMissingCurrency,
                    false,
                    PlayerDataUpdateReason.ItemBought,
                    location,
                    () =>
                    {
                        EventManager.Broadcast(new EvAddConsumable(currencyType, missingCurrency, false, PlayerDataUpdateReason.ItemBought, location));
                        consumableHelper.Reset();
                        BuyBundle();
                    }
                );
            }
            else
            {
                BuyBundle();
            }
        }

        protected virtual void OnTransactionCompleted()
        {
            Debug.LogWarningFormat("OnTransactionCompleted");
            UpdateView();
            onTransactionComplete.Invoke();
        }
       
        protected virtual void UpdateView()
        {
            currencyCount.Invoke(CurrencyCount.ToString());

            missingCurrencyCount.Invoke(MissingCurrencyCount);

            bundlePriceForBaseCurrency.Invoke(bundleDescForBaseCurrency.price.ToString());

            bundlePriceFoxAuxCurrency.Invoke(PriceForMissingCurrency.ToString());

            bundleItem1Count.Invoke(bundleDescForBaseCurrency.count.ToString());

            // Exactly one of the two availability events receives true.
            purchaseForBaseCurrencyAvailable.Invoke(MissingCurrencyCount == 0);
            purchaseForAuxCurrencyAvailable.Invoke(MissingCurrencyCount > 0);
        }

        /// <summary>
        /// Clamped at zero. With a price of 50, holding 80 gives 0 and holding 30 gives 20.
        /// </summary>
        protected int MissingCurrencyCount { get { return Math.Max(0, bundleDescForBaseCurrency.price - CurrencyCount); } }

        protected int PriceForMissingCurrency
        {
            get
            {
                var missingCurrency = MissingCurrencyCount;
                // Ceiling of auxPrice × missing / basePrice. For example, aux price 10, base price
                // 50 and missing 20 gives (200 + 49) / 50 = 4.
                return bundleDescForAuxCurrency.bundleId == 0 || bundleDescForBaseCurrency.price <= 0 || missingCurrency <= 0
                    ? 0
                    : (bundleDescForAuxCurrency.price * MissingCurrencyCount + bundleDescForBaseCurrency.price - 1) / bundleDescForBaseCurrency.price;
            }
        }

        /// <summary>
        /// Queried live on every read, so a single UpdateView issues several sync broadcasts.
        /// </summary>
        private int CurrencyCount { get { return EventManager.SyncBroadcast(new SyncConsumable(currencyType)).count; } }
    }
}
