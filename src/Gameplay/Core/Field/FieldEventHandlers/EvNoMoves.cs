/*
 * Event payload carrying one read-only ConsumableType, set through the constructor.
 */
namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public struct EvNoMoves
    {
        public readonly ConsumableType powerUpType;
        public EvNoMoves(ConsumableType powerUpType)
        {
            this.powerUpType = powerUpType;
        }
    }
}
