/*
 * Becomes completed the first time any event of type T is published after construction, and stays
 * completed. The event's content is not examined, and each later event signals another change.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionEventTriggered<T> : ConditionBase
    {
        bool completed;

        public ConditionEventTriggered()
        {
            EventManager.Subscribe<T>(OnEvent);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<T>(OnEvent);
            base.Dispose();
        }

        public override bool Completed
        {
            get
            {
                return completed;
            }
        }

        private void OnEvent(T ev)
        {
            completed = true;
            MarkChanged();
        }
    }
}
