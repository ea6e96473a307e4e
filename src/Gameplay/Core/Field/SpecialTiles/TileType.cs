/*
 * Kinds of tile on the field; None is 0, the default for unset fields.
 */
namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public enum TileType
    {
        None,
        Basic,
        Locked,
        Flower,
        Freezing,
        Hidden,
        Rabbit,
        TimerBonus,
    }
}
