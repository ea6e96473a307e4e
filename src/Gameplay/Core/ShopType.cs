/*
 * Places a shop can be opened from, numbered upward from Default at 0.
 */
namespace Assets.Scripts.Gameplay.Core
{
    public enum ShopType
    {
        Default = 0,
        PreLevelScreen ,
        FailedScreen,
        InLevel,
        TileSetShop,
    }
}
