/*
 * Event payloads for the life timer: a sync query whose reply is the last saved time, and two
 * structs that report the elapsed time and the time left.
 */
namespace Assets.Scripts.Gameplay.LifeSystem {
    /// <summary>
    /// Returns last saved time
    /// </summary>
    public class SyncLifeTimer {
        public long savedTime;
    }

    public struct EvLifeTimerStarted {
        public int elapsedTime;

        public EvLifeTimerStarted(int elapsedTime) {
            this.elapsedTime = elapsedTime;
        }
    }

    public struct EvLifeTimerChanged {
        public int timeLeft;

        public EvLifeTimerChanged(int timeLeft) {
            this.timeLeft = timeLeft;
        }
    }
}
