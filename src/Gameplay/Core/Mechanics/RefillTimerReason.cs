/*
 * Source of a timer refill: a timer-bonus tile, a purchase, or None.
 */
namespace Assets.Scripts.Gameplay.Core.Mechanics
{
    public enum RefillTimerReason
    {
        None,

        TimerBonusTile,
        Purchase,
    }
}
