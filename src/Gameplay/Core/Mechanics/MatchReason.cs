/*
 * Cause tag for a tile match: None, Lightning or TileBonus.
 */
namespace Assets.Scripts.Gameplay.Core.Mechanics
{
    public enum MatchReason
    {
        None,

        Lightning,
        TileBonus,
    }
}
