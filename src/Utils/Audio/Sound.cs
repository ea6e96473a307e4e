/*
 * Defines the identifiers for every sound the game can play, grouped into numbered blocks: general
 * cues, game field events, results, power-ups, each window and HUD, and then sounds for individual
 * story case chapters. Each block begins at an explicit value, and the members after it count up
 * by one. SoundDesc pairs one identifier with a Unity AudioClip, so sound tables can be filled in
 * the inspector. Unity serializes enum fields as their integer values, so changing a member's
 * number quietly remaps every stored SoundDesc that uses it.
 */
namespace Assets.Scripts.Utils.Audio
{
    #region Enums

    public enum Sound
    {
        None,
        EnterLocation,
        SpendCoins,
        SpendKeys,
        NoPowerUpAvailable,
        TimeAlmostUp,
        /// <summary>
        /// The game field block starts at 100, so GameFieldTileMatching is 101 and
        /// GameFieldTileShake ends the block at 117.
        /// </summary>
        GameFieldTileSelection = 100,
        GameFieldTileMatching,
        GameFieldTilesAppearEffect,
        GameFieldGoalNotification,
        GameFieldHiddenTileReveal,
        GameFieldHiddenTileHide,
        GameFieldLockedTileUnlock,
        GameFieldFlowerTileMatched,
        GameFieldLettersMatched,
        GameFieldNumbersMatched,
        GameFieldPuzzleMatched,
        GameFieldKeysMatched,
        GameFieldFlowerTileEffect,
        GameFieldRabbitTileEffect,
        GameFieldRabbitTileCollect,
        GameFieldFreezeTileEffect,
        GameFieldTimeBonusTileEffect,
        GameFieldTileShake,
        /// <summary>
        /// Results window stars take 200 to 202, and the X and Next buttons take 203 and 204.
        /// </summary>
        LevelResultsWindowStar1 = 200,
        LevelResultsWindowStar2,
        LevelResultsWindowStar3,
        LevelResultsWindowButtonX,
        LevelResultsWindowButtonNext,
        LevelCompleteNotification = 300,
        TimeBonusNotification,
        TileBonusNotification,
        TimeBonusAdded,
        /// <summary>
        /// The power-up block starts at 401 rather than 400, so PowerUpLightning4 is 406 and 400 is
        /// unused.
        /// </summary>
        PowerUpHint = 401,
        PowerUpHightlight,
        PowerUpShuffle,
        PowerUpLightning1,
        PowerUpLightning2,
        PowerUpLightning3,
        PowerUpLightning4,
        LevelStartWindowButtonPlay = 500,
        LevelStartWindowButtonX,
        LevelStartWindowButtonPowerUP,
        LocationHUDButtonCaseSelection = 600,
        LocationHUDButtonStore,
        LocationHUDButtonCurrentCase,
        LocationHUDButtonMessages,
        LocationHUDButtonSettings,
        LocationHUDButtonAddLives,
        LocationHUDButtonAddCoins,
        LocationHUDTapKeysPanel,
        LocationHUDTapStarsPanel,
        PauseWindowButtonExit = 700,
        PauseWindowButtonResume,
        PauseWindowButtonX,
        PauseWindowButtonSound,
        PauseWindowButtonMusic,
        GameHUDPauseButton = 800,
        GameHUDComboX2,
        GameHUDComboX3,
        GameHUDComboX4,
        GameHUDComboX5,
        LevelFailedWindowButtonX = 900,
        LevelFailedWindowButtonRetry,
        LevelFailedWindowButtonPowerUp,
        MysteryBoxTakeReward = 1000,
        MysteryBoxReceiveRegularItem,
        MysteryBoxReceiveKeytem,
        MysteryBoxAppear,
        MysteryBoxOpen,
        ConfirmationWindowCancel = 1100,
        ConfirmationWindowContinue,
        RefillLivesButtonX = 1200,
        LevelPinActive = 1300,
        LevelPinLocked,
        LevelPinUnlocked,
        OutOfMovesWindowUseShuffleButton = 1400,
        OutOfMovesWindowButtonQuit,
        OutOfMovesWindowAppear,
        OutOfTimeWindowAppear = 1500,
        OutOfTimeWindowButtonQuit,
        OutOfTimeWindowButtonBuy,
        SelectCaseButtonPlay = 1600,
        SelectCaseButtonUnlockForKeys,
        SelectCaseButtonUnlockForCoins,
        DialoguesButtonNext = 1700,
        KeysInfoButtonOk = 1800,
        KeysInfoButtonX,
        TileShopButtonSelect = 1900,
        TileShopButtonBuy,
        BuyPowerUpButtonX = 2000,
        StarsInfoWindowButtonPowerUp = 2100,
        StarsInfoWindowButtonOk,
        SettingsWindowButtonSupport = 2200,
        SettingsWindowButtonLanguage,
        FeatureUnlockedWindowButtonOk = 2300,
        FeatureUnlockedWindowButtonX,
        NotEnoughCoinsWindowButtonShop = 2400,
        NotEnoughCoinsWindowButtonX,
        UnlockChapterWindowButtonX = 2500,
        IAPShopWindowButtonX = 2600,
        NotEnoughKeysWindowButtonX = 2700,

        /// <summary>
        /// Case sounds follow the scheme 8000 plus 100 per chapter for case 1, and 10000 plus 100
        /// per chapter for case 3. This block runs from 8000 to 8008 and includes the chapter 3
        /// boss entry at 8001.
        /// </summary>
        Case01Chapter01BossMatchSpecialTiles = 8000,
        Case01Chapter03BossMatchSpecialTiles,
        Case01Chapter01FreeItemMoveHeart,
        Case01Chapter01FreeItemBreakHeart,
        Case01Chapter01CollectDiamondRing,
        Case01Chapter01MoveBottles,
        Case01Chapter01FreeItemMoveFigure,
        Case01Chapter01Room2Door,
        Case01Chapter01Room3Door,

        /// <summary>
        /// This block starts at 8106 rather than 8100, so the doors are 8112 and 8113.
        /// </summary>
        Case01Chapter02CollectSketch = 8106,
        Case01Chapter02CollectPaper,
        Case01Chapter02DoorMoving,
        Case01Chapter02PlateHitTiles,
        Case01Chapter02TearingPaper,
        Case01Chapter02LoupeHitTile,
        Case01Chapter02Room02Door,
        Case01Chapter02Room03Door,
        
        /// <summary>
        /// The members here run from 8200 to 8205, and the cut scene sounds below are placed at
        /// 8210, 8230 and 8240.
        /// </summary>
        Case01Chapter03FreeItemMoveFigure   = 8200,
        Case01Chapter03SmashedWhiskeyBottle,
        Case01Chapter03OpenBoxWithGun,
        Case01Chaprer03MoveBoxWithGun,
        Case01Chapter03Room03Door,
        Case01Chapter03Room04Door,
        Case01Chapter03CutScene01GunShot    = 8210,
        Case01Chapter03CutScene02CrashTheDoor = 8230,
        Case01Chapter03CutScene03GunShot    = 8240,

        Case03Chapter01Pencil      = 10000,
        Case03Chapter01PictureFall,
        Case03Chapter01OpenSafe,
        /// <summary>
        /// The explicit 10004 skips 10003 after Pencil 10000, PictureFall 10001 and OpenSafe 10002,
        /// and OpenDoor01 then becomes 10005.
        /// </summary>
        Case03Chapter01FreeItemMoveMatches  = 10004,
        Case03Chapter01OpenDoor01,

        Case03Chapter02FreeItemMoveEgg    = 10100,
        Case03Chapter02OpenCurtain,
        Case03Chapter02CutSceneCrashDoor,
        Case03Chapter02FallingWater,
        Case03Chapter02VeronicaLegsWithChains,
        Case03Chapter02FreeItemMoveFigure,
        Case03Chapter02OpenDoor01,

        Case03Chapter03CutScene01LockDoor          = 10200,
        Case03Chapter03CutScene01Fire,
        Case03Chapter03CutScene01BalkFalling,
        /// <summary>
        /// 10203 is skipped, so the three free item sounds take 10204 to 10206.
        /// </summary>
        Case03Chapter03FreeItemMoveEgg      = 10204,
        Case03Chapter03FreeItemMoveStarter ,
        Case03Chapter03FreeItemMoveFigure,
    }

    #endregion

    /// <summary>
    /// Serializable lets Unity show arrays of these pairs in the inspector and save them with the
    /// asset.
    /// </summary>
    [System.Serializable]
    public struct SoundDesc
    {
        public Sound id;
        public UnityEngine.AudioClip clip;
    }
}
