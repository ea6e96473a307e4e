/*
 * Contract for objects that attach to a field's events and later detach from them.
 */
namespace Assets.Scripts.Gameplay.Core.Field
{
    public interface FieldEventHandler
    {
        void SubscribeToEvents(Core.Field.Field field);
        void UnsubscribeFromEvents();
    }
}
