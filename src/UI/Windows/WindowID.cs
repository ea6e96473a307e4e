/*
 * Identifiers for the windows the UI can open.
 */
namespace Assets.Scripts.UI.Windows
{
    public enum WindowID
    {
        None = 0,
        
        PreLevel,
        LevelResults,
        Pause,
        UnlockChapter,
        RefillLives,
        BuyPowerUp,
        SelectCase,
        ExitLevelConfirmation,
        OutOfTime,
        /// <summary>
        /// Implicit values run from PreLevel at 1 to MysteryBox at 10, so no member has the value
        /// 11.
        /// </summary>
        MysteryBox,
        /// <summary>
        /// Pinned to 12; the later members count on from it, so OutOfMoves is 13 and Error is 29.
        /// </summary>
        CheatsWindow = 12,
        OutOfMoves,

        TileBonusNotification,
        TimeBonusNotification,
        GoalNotification,
        TapToContinue,
        TileSetsShop,
        LevelFailed,
        Settings,
        FeatureUnlocked,
        KeysInfo,
        StarsInfo,
        InAppShop,
        NoCoins,
        Inbox,
        ExitGameConfirmation,
        NotEnoughKeysWindow,
        Error,
    }
}
