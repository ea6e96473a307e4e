/*
 * Everything the player can own or spend: currencies, power-ups and boosts, tile sets and case
 * chapters.
 */
namespace Assets.Scripts.Gameplay.Core
{
    public enum ConsumableType
    {
        None = 0,

        Keys = 1,
        Coins = 2,

        Lightning = 3,
        Shuffle = 4,
        Hint = 5,
        Highlight = 6,
        Life = 7,
        Time = 8,
        
        TileSet01 = 9,
        TileSet02 = 10,
        TileSet03 = 11,
        TileSet04 = 12,
        TileSet05 = 13,
        TileSet06 = 14,

        /// <summary>
        /// Chapters start at 100 and run three per case in CaseId order, so case index c, chapter n
        /// is 100 + 3c + n - 1; for example, MOE chapter 2 is 104.
        /// </summary>
        CaseWDMCh01 = 100,
        CaseWDMCh02 = 101,
        CaseWDMCh03 = 102,

        CaseMOECh01 = 103,
        CaseMOECh02 = 104,
        CaseMOECh03 = 105,

        CaseMMDCh01 = 106,
        CaseMMDCh02 = 107,
        CaseMMDCh03 = 108,

        CaseADGCh01 = 109,
        CaseADGCh02 = 110,
        CaseADGCh03 = 111,
    }
}
