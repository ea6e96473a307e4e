/*
 * Message types exchanged through EventManager. Sync classes carry a key set at construction plus
 * result fields the caller reads back after a synchronous broadcast, as ToLevelIdString does with
 * SyncLevelIndexInCase. Ev structs carry data for notifications.
 */
using Assets.Scripts.Gameplay.UserProfile;

namespace Assets.Scripts
{
    public class SyncCurrentChapter
    {
        public CaseId caseId;
        public byte chapterId;
    }
    public class SyncCurrentLevel
    {
        public ElementId levelId;
    }

    // User Stats
    public struct EvLevelStatsChanged
    {
        public ElementId levelId;
        public LevelStats stats;

        public EvLevelStatsChanged(ElementId levelId, LevelStats stats)
        {
            this.levelId = levelId;
            this.stats = stats;
        }
    }

    public class SyncLevelGoal
    {
        /// <summary>
        /// A plain int level id here, not an ElementId.
        /// </summary>
        public int levelId;
        public string levelGoal;
        public int scoreForFirstStar;

        public SyncLevelGoal(int levelId)
        {
            this.levelId = levelId;
        }
    }

    public class SyncLevelStats
    {
        public ElementId levelId;
        public LevelStats levelStats;
        public bool locked;
        public bool unknown;
        public SyncLevelStats(ElementId levelId)
        {
            this.levelId = levelId;
        }
    }
    public struct EvSetCurrentLevel
    {
        /// <summary>
        /// A single byte, unlike the ElementId that identifies levels in the other messages.
        /// </summary>
        public byte levelId;

        public EvSetCurrentLevel(byte levelId)
        {
            this.levelId = levelId;
        }
    }

    public class SyncLevelIndexInCase
    {
        public ElementId levelId;
        /// <summary>
        /// Filled in by the handler as a zero-based position within the case. ToLevelIdString adds
        /// one for display.
        /// </summary>
        public int levelIndexInCase;
        public SyncLevelIndexInCase(ElementId levelId)
        {
            this.levelId = levelId;
        }
    }
}
