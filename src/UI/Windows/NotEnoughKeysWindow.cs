/*
 * Sells missing keys for coins. Init stores the needed count and shows it with its coin price. Buy
 * spends the coins and, only when the spend succeeds, credits that many keys and runs
 * actionOnComplete.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Windows
{
    public class NotEnoughKeysWindow : Window
    {
        public UnityEventObjectsArray missingKeysCount;
        public UnityEventString updatePrice;
        public UnityEvent actionOnComplete;

        public void Init(int keysNeeded)
        {
            // Init must run before Buy, because both the price and the credited amount read
            // keysNeeded.
            this.keysNeeded = keysNeeded;

            missingKeysCount.Invoke(new object[] { keysNeeded });

            updatePrice.Invoke(KeysPriceInCoins().ToString());
        }

        private int keysNeeded;

        private readonly ConsumableHelper consumableHelper = new ConsumableHelper();

        public void Buy()
        {
            consumableHelper.SpendConsumable(ConsumableType.Coins, KeysPriceInCoins(), reason: PlayerDataUpdateReason.ItemBought, location: PlayerDataUpdateLocation.UnlockChapter, onSuccessCallback: () =>
            {
                consumableHelper.AddConsumable(ConsumableType.Keys, keysNeeded, reason: PlayerDataUpdateReason.ItemBought, location: PlayerDataUpdateLocation.UnlockChapter);
                actionOnComplete.Invoke();
            });
        }

        private int KeysPriceInCoins()
        {
            // The price is linear: 3 keys at 10 coins each cost 30, and zero keys cost 0.
            return keysNeeded * GameplaySettings.Instance.sharedConfig.keyPriceInCoins;
        }
    }
}
