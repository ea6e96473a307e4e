/*
 * Latches to true the first time a cooldown-complete event arrives for the given consumable type,
 * so only cooldowns that finish after construction count.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionPowerupCooldownComplete : ConditionBase
    {
        private readonly ConsumableType type;
        /// <summary>
        /// Starts false and is set only by the event handler; nothing clears it.
        /// </summary>
        private bool completed;

        public ConditionPowerupCooldownComplete(ConsumableType type)
        {
            this.type = type;
            EventManager.Subscribe<EvPowerUpCooldownComplete>(OnPowerUpCooldownComplete);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvPowerUpCooldownComplete>(OnPowerUpCooldownComplete);
            base.Dispose();
        }

        private void OnPowerUpCooldownComplete(EvPowerUpCooldownComplete ev)
        {
            // Events for other consumable types are ignored.
            if (type == ev.powerUpType)
            {
                completed = true;
                MarkChanged();
            }
        }

        public override bool Completed => completed;
    }
}
