/*
 * Always completed and holds no subscriptions. It serves as the fallback for unknown or invalid
 * descriptions.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionEmpty : ConditionBase
    {
        public ConditionEmpty()
        {
        }

        public override bool Completed
        {
            get
            {
                return true;
            }
        }
    }
}
