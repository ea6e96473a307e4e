/*
 * Purchase window for a single power-up bundle. It extends the base view with the power-up's icon,
 * title and description, all read from the consumable settings for type. It also maps shopType to
 * the location reported with purchases. The game timer is paused while the window is enabled and
 * resumed when it is disabled.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.BuyPowerUp
{
    public class BuyPowerUpWindow : BundlePurchaseController
    {
        public UnityEventString powerUpName;
        public UnityEventString powerUpDesc;
        public Image icon;

        private void OnEnable()
        {
            EventManager.Broadcast(new EvToggleGameTimer(false));
        }

        private void OnDisable()
        {
            EventManager.Broadcast(new EvToggleGameTimer(true));
        }

        protected override void UpdateView()
        {
            base.UpdateView();

            var consumableSettings = GameplaySettings.Instance.GetConsumableSettings(type);
            // The icon is optional, and the Unity object check skips it when it is unassigned or
            // destroyed.
            if (icon)
            {
                icon.sprite = consumableSettings.icon300;
            }

            powerUpName.Invoke(consumableSettings.textTitle);
            powerUpDesc.Invoke(consumableSettings.textDesc);

            // Shop types not listed here keep whatever location was set in the inspector. Because
            // UpdateView runs from Start, the mapping is in place before any purchase.
            switch (shopType)
            {
                case ShopType.PreLevelScreen:
                    location = PlayerDataUpdateLocation.PreLevelScreen;
                    break;
                case ShopType.FailedScreen:
                    location = PlayerDataUpdateLocation.FailedScreen;
                    break;
                case ShopType.InLevel:
                    location = PlayerDataUpdateLocation.InLevel;
                    break;
            }
        }
    }
}
