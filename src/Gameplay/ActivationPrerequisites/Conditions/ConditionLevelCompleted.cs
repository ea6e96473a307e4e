/*
 * Holds once the given level has at least one star, read synchronously from the level stats on
 * each access. Any EvLevelCompleted event, for whichever level, marks the condition changed so the
 * owner rechecks it.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionLevelCompleted : ConditionBase
    {
        private readonly ElementId id;

        public ConditionLevelCompleted(ElementId id)
        {
            this.id = id;
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            base.Dispose();
        }

        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            MarkChanged();
        }

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast(new SyncLevelStats(id));
                // Zero stars counts as not completed; one or more counts as completed.
                return sync.levelStats.stars > 0;
            }
        }
    }
}
