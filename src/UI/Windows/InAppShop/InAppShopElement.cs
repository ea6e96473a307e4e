/*
 * One row of the in-app shop. Init stores the package and store product and sets the background.
 * Start fills in the localized title and price, resolves the package's first item to a consumable
 * type for the icon, and shows the item's value. The buy button broadcasts a purchase request
 * carrying the package id. Init must run before Start.
 */
using System;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using DaltavikGames.Unity.Helpers.IAPPackages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.InAppShop
{
    public class InAppShopElement : MonoBehaviour
    {
        public UnityEventString inAppTitle;
        public UnityEventString inAppContent;
        public UnityEventString inAppPrice;

        [NotNull]
        public Image consumableIcon;

        [NotNull]
        public Image consumableBack;

        private Package package;
        private Product product;

        public void Init(Package package, Product product, Sprite background)
        {
            this.package = package;
            this.product = product;
            consumableBack.sprite = background;
            // Resizes the background image to the sprite's own size.
            consumableBack.SetNativeSize();
        }

        private void Start()
        {
            inAppTitle.Invoke(product.metadata.localizedTitle);
            inAppPrice.Invoke(product.metadata.localizedPriceString);

            // Only the first item is shown. First throws on an empty list, but the shop window
            // skips item-less packages before it creates rows.
            var packageItem = package.Items.First();
            // Convert.ToInt32 throws if the item id is not numeric.
            var itemId = Convert.ToInt32(packageItem.Id);
            // The second argument is true only for items whose type is the string CURRENCY.
            var type = EventManager.SyncBroadcast(new SyncConsumableType(itemId, packageItem.Type == "CURRENCY")).type;
            var cfg = GameplaySettings.Instance.GetConsumableSettings(type);

            // When no settings exist, the icon keeps the sprite from the prefab.
            if (cfg != null)
            {
                consumableIcon.sprite = cfg.icon92;
            }
            inAppContent.Invoke(packageItem.GetRealValue());
        }

        public void OnBuyButtonClick()
        {
            EventManager.Broadcast(new EvIapPurchase(package.Id));
        }
    }
}
