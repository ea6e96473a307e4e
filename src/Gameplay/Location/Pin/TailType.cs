/*
 * Tail corner options for a pin; None is 4, so the default value 0 means TopLeft.
 */
namespace Assets.Scripts.Gameplay.Location.Pin
{
    public enum TailType
    {
        TopLeft = 0,
        BottomLeft,
        TopRight,
        BottomRight,
        None
    }
}
