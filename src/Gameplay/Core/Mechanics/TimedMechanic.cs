/*
 * Declares the level-timer messages: a Sync query that handlers fill with time left and time to
 * complete, a notice carrying both values, and a refill request with a reason and a seconds count.
 */
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Core.Mechanics
{
    /// <summary>
    /// success stays false unless a handler answers.
    /// </summary>
    public class SyncLevelTime
    {
        public bool success;
        public int timeLeft;
        public int timeToComplete;
    }

    public struct EvLevelTimeChanged
    {
        public readonly int timeLeft;
        public readonly int timeToComplete;

        public EvLevelTimeChanged(int timeLeft, int timeToComplete)
        {
            this.timeLeft = timeLeft;
            this.timeToComplete = timeToComplete;
        }
    }

    public struct EvRefillTimer
    {
        public readonly RefillTimerReason reason;
        public readonly int secondsCount;

        public EvRefillTimer(RefillTimerReason reason, int secondsCount)
        {
            this.reason = reason;
            this.secondsCount = secondsCount;
        }
    }
}
