/*
 * Side alignment for a hero animation; Right is 0, so it is the default.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public enum HeroAnimationAlign
    {
        Right = 0,
        Left = 1,
    }
}
