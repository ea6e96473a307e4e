/*
 * What a location pin leads to: a level, or a door forward, back or to the next case.
 */
namespace Assets.Scripts.Gameplay.Location.Pin
{
    public enum PinType
    {
        Level = 0,
        DoorNext,
        DoorPrevious,
        DoorToNextCase,
    }
}
