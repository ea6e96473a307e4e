/*
 * An event struct without fields, told apart only by its type.
 */
namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public struct EvTimeBonusComplete
    {
    }
}
