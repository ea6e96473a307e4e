/*
 * A condition that holds while the given Mode's enabled state equals the wanted one. It subscribes
 * to nothing and queries SyncModeState again on every read of Completed.
 */
using Assets.Scripts.Utils.Executor.Conditions;


namespace Assets.Scripts.Utils.Cache
{
    public class ConditionLockMode : ICondition
    {
        private readonly Mode mode;
        private readonly bool enabled;
        
        public ConditionLockMode(Mode mode, bool enabled)
        {
            this.mode = mode;
            this.enabled = enabled;
        }

        public bool Completed
        {
            get { return EventManager.SyncBroadcast(new SyncModeState(mode)).enabled == enabled; }
        }
    }
}
