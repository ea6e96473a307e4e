/*
 * Groups of UI elements that are shown or hidden together.
 */
namespace Assets.Scripts.UI
{
    public enum UIVisibilityGroup
    {
        None = 0,

        LocationHUDTop = 1,
        LocationHUDBottom = 2,
        GameHUD = 3,
        GameFieldBackground = 4,

        DialogHUDCharacter = 5,
        DialogHUDNarrative = 6,
        CinemaEffect = 7,
        ScreenFader = 8,
        DialogHUDScene = 9,
        LocationHUDScroll = 10,

        /// <summary>
        /// These members have no explicit value, so TutorialView is 11, TutorialFader is 12 and
        /// LocationShadow is 13.
        /// </summary>
        TutorialView,
        TutorialFader,

        LocationShadow,
    }
}
