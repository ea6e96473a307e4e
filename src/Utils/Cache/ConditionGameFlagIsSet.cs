/*
 * A condition met while a GameFlag is set. Completed queries SyncGameFlag on every read, so it
 * tracks the flag's current value rather than a stored one.
 */
using Assets.Scripts.Utils.Executor.Conditions;


namespace Assets.Scripts.Utils.Cache
{
    public class ConditionGameFlagIsSet : ICondition
    {
        public readonly GameFlag flag;
        
        public ConditionGameFlagIsSet(GameFlag flag)
        {
            this.flag = flag;
        }

        public bool Completed
        {
            get { return EventManager.SyncBroadcast(new SyncGameFlag(flag)).value; }
        }
    }
}
