/*
 * An event struct carrying no data; its type alone is the message.
 */
namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public struct EvTileFreezed
    {
    }
}
