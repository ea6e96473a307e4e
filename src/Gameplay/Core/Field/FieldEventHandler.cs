/*
 * Generic base that binds OnEvent to event type T and holds the field only between
 * SubscribeToEvents and UnsubscribeFromEvents, which sets it back to null.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public abstract class FieldEventHandler<T> : FieldEventHandler
    {
        protected Field field;

        protected abstract void OnEvent(T ev);

        public virtual void SubscribeToEvents(Field field)
        {
            EventManager.Subscribe<T>(OnEvent);
            this.field = field;
        }

        public virtual void UnsubscribeFromEvents()
        {
            EventManager.Unsubscribe<T>(OnEvent);
            this.field = null;
        }
    }
}
