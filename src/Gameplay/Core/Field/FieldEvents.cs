/*
 * Five event structs with no fields; only their types are delivered.
 */
namespace Assets.Scripts.Gameplay.Core.Field
{
    public struct EvShowTiles
    {
    }

    public struct EvFieldInstantiated
    {
    }

    public struct EvDeactivateField
    {
    }

    public struct EvFieldIsEmpty
    {
    }

    public struct EvMoveFieldLevelFeature
    {
    }
}
