/*
 * Where in the game a player data change came from, such as a screen, a timer, a cheat or a
 * notification.
 */
namespace Assets.Scripts.Gameplay.UserProfile
{
    public enum PlayerDataUpdateLocation
    {
        None,
        PreLevelScreen,
        RefillTimer,
        RefillLifes,
        InLevel,
        FailedScreen,
        MysteryBox,
        TileSetShop,
        LifeTimer,
        Cheat,
        IAPScreen,
        SelectCase,
        UnlockChapter,
        PushNotification,
    }
}
