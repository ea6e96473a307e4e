/*
 * Identifiers for screen elements a tutorial can point at, grouped into value bands by area.
 */
namespace Assets.Scripts.Gameplay.Tutorial
{
    public enum TutorialAnchorId
    {
        None = 0,

        //location
        Pin1 = 1,

        //HUD elements
        StarsBar = 20,
        KeysBar = 21,
        LifeBar = 22,
        CoinsBar = 23,
        TileStop = 24,

        /// <summary>
        /// Level HUD and power-up anchors use 40 to 46.
        /// </summary>
        ComboBar = 40,
        ScoreBar = 41,
        Timer = 42,

        PowerUpHint = 43,
        PowerUpShuffle = 44,
        PowerUpHighlight = 45,
        PowerUpLightning = 46,

        /// <summary>
        /// Tiles come in pairs, with TileN_1 at 58 + 2N and TileN_2 at 59 + 2N; for example,
        /// Tile3_2 is 65.
        /// </summary>
        Tile1_1 = 60,
        Tile1_2 = 61,

        Tile2_1 = 62,
        Tile2_2 = 63,

        Tile3_1 = 64,
        Tile3_2 = 65,

        /// <summary>
        /// Mystery box anchors start at 80.
        /// </summary>
        MysteryBox1 = 80,
        MysteryBox2 = 81,
        MysteryBox3 = 82,

    }
}
