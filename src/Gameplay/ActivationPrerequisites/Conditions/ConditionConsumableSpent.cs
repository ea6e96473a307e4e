/*
 * Becomes completed the first time a consumable of the given type is reported spent after
 * construction. Spends of other types are ignored. The flag never resets, so later matching spends
 * only repeat the change signal.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionConsumableSpent : ConditionBase
    {
        ConsumableType type;

        /// <summary>
        /// Starts false, so spends before this object existed do not count.
        /// </summary>
        bool completed = false;

        public ConditionConsumableSpent(ConsumableType type)
        {
            this.type = type;
            EventManager.Subscribe<EvConsumableSpent>(OnConsumableSpent);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvConsumableSpent>(OnConsumableSpent);
            base.Dispose();
        }

        private void OnConsumableSpent(EvConsumableSpent ev)
        {
            if(ev.type == type)
            {
                completed = true;
                MarkChanged();
            }
        }

        public override bool Completed
        {
            get
            {
                return completed;
            }
        }
    }
}
