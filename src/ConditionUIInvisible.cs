/*
 * Executor condition that is satisfied as soon as a synchronous query reports that the given UI
 * visibility group is not entirely visible.
 */
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts
{
    public class ConditionUIInvisible : ICondition
    {
        private readonly UIVisibilityGroup group;

        public ConditionUIInvisible(UIVisibilityGroup group)
        {
            this.group = group;
        }

        public bool Completed
        {
            get { return !EventManager.SyncBroadcast(new SyncUIVisibilityState(group)).allVisible; }
        }
    }
}
