/*
 * Base for all conditions. It holds one change callback, set by Init and cleared by Dispose, and
 * MarkChanged calls it only when it is set. Subclasses supply Completed, and subscribing
 * subclasses override Dispose to unsubscribe before calling the base.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public abstract class ConditionBase
    {
        protected ConditionBase()
        {

        }

        /// <summary>
        /// Replaces any earlier callback, so only one listener is kept.
        /// </summary>
        public void Init(UnityAction changed)
        {
            Changed = changed;
        }

        public abstract bool Completed
        {
            get;
        }

        public virtual void Dispose()
        {
            Changed = null;
        }

        UnityAction Changed { get; set; }

        protected void MarkChanged()
        {
            if(Changed != null)
            {
                Changed();
            }
        }
    }
}
