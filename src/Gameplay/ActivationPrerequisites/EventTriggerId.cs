/*
 * Gameplay and input events that an event trigger condition can wait for.
 */
namespace Assets.Scripts.Gameplay.ActivationPrerequisites
{
    public enum EventTriggerId
    {
        /// <summary>
        /// None is 0, the default for an unset field.
        /// </summary>
        None,
        TileMatchingStarted,
        TilesMatched,
        ScreenOrAnchorTap,
        ComboIncreased,
        PinTouch,
        MysteryBoxOpened,
        ScreenTap,
    }
}
