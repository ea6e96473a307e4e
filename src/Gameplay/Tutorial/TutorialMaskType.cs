/*
 * Shapes of the tutorial overlay mask around a highlighted anchor.
 */
namespace Assets.Scripts.Gameplay.Tutorial
{
    public enum TutorialMaskType
    {
        None = 0,
        Rect,
        Round,

        RectMaskWidthX2, //two rect masks with touch area between
        RectMaskEmpty, //four rect masks with empty area
    }
}
