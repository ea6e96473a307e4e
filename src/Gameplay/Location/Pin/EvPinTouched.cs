/*
 * An empty event struct whose type is its whole message.
 */
namespace Assets.Scripts.Gameplay.Location.Pin
{
    public struct EvPinTouched
    {
    }
}
