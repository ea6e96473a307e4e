/*
 * Holds while the given level is unlocked but has no stars yet, with stats queried synchronously
 * on every read. Stat changes for that level, or for the level just before it in the same chapter,
 * mark the condition changed.
 */
using System;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionLastUnlockedLevel : ConditionBase
    {
        private readonly ElementId id;

        public ConditionLastUnlockedLevel(ElementId id)
        {
            this.id = id;
            EventManager.Subscribe<EvLevelStatsChanged>(OnLevelStatsChanged);
        }

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast(new SyncLevelStats(id));
                // Example: an unlocked level with 0 stars gives true; once it earns 1 star, or
                // while it is locked, the result is false.
                return !sync.locked && sync.levelStats.stars == 0;
            }
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvLevelStatsChanged>(OnLevelStatsChanged);
            base.Dispose();
        }

        private void OnLevelStatsChanged(EvLevelStatsChanged ev)
        {
            // Stat events for any other level are ignored.
            if (ev.levelId == id || IsPreviousLevel(ev.levelId))
            {
                MarkChanged();
            }
        }

        /// <summary>
        /// True for the same case and chapter with Index one lower, so Index 4 is previous to Index
        /// 5; it never matches across chapters.
        /// </summary>
        public bool IsPreviousLevel(ElementId levelId)
        {
            return id.CaseId == levelId.CaseId
                && id.ChapterId == levelId.ChapterId
                && id.Index == levelId.Index + 1;
        }
    }
}
