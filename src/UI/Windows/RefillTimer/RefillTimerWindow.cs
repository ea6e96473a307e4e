/*
 * Offers to buy extra seconds for coins when the level timer runs out, or to give up instead. The
 * game timer is paused while the window is enabled. Start reads the price and the seconds from the
 * shared config into fields that RefillTimer reuses, so the amounts shown are the ones charged and
 * granted.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;

namespace Assets.Scripts.UI.Windows.RefillTimer
{
    public class RefillTimerWindow : Window
    {
        public UnityEventObjectsArray secondsCount;
        public UnityEventString coinsPrice;

        private readonly ConsumableHelper consumableHelper = new ConsumableHelper();
        private bool transactionCompleted;

        private int refillCoinsPrice;
        private int secondsCountRefill;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Broadcast(new EvToggleGameTimer(false));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Broadcast(new EvToggleGameTimer(true));
        }

        protected override void Start()
        {
            base.Start();
            UpdateView();
        }

        public void RefillTimer()
        {
            consumableHelper.SpendConsumable(ConsumableType.Coins, refillCoinsPrice,
                reason: PlayerDataUpdateReason.ItemBought,
                location: PlayerDataUpdateLocation.RefillTimer,
                onSuccessCallback: () =>
                {
                    Close();
                    // The window closes before the refill is broadcast, and neither step happens
                    // if the coin spend fails.
                    EventManager.Broadcast(new EvRefillTimer(RefillTimerReason.Purchase, secondsCountRefill));
                });
        }

        public void GiveUp()
        {
            // Reports the level goal as not reached. The window itself is not closed here.
            EventManager.Broadcast(new EvLevelGoalReached(false));
        }

        private void UpdateView()
        {
            refillCoinsPrice = GameplaySettings.Instance.sharedConfig.refillTimerCoinsPrice;
            secondsCountRefill = GameplaySettings.Instance.sharedConfig.refillTimerSecondsCount;

            secondsCount.Invoke(new object[] { secondsCountRefill });
            coinsPrice.Invoke(refillCoinsPrice.ToString());
        }
    }
}
