/*
 * Declares the level lifecycle messages passed through EventManager, from level setup and start
 * through goal reached, completion and deactivation. Ev structs carry values from the sender to
 * subscribers. The Sync classes are reference types, so a handler can write its answer into the
 * same instance the caller holds.
 */
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;

namespace Assets.Scripts.Gameplay.Core
{
    public struct EvSetupLevel
    {
        public readonly byte levelIndex;
        public readonly ChapterModel chapterModel;
        public EvSetupLevel(byte levelIndex, ChapterModel chapterModel)
        {
            this.levelIndex = levelIndex;
            this.chapterModel = chapterModel;
        }
    }

    public struct EvGameModeStatusChanged
    {
        public bool enabled;
        public EvGameModeStatusChanged(bool enabled)
        {
            this.enabled = enabled;
        }
    }

    public struct EvLevelStarted
    {
        public readonly ElementId id;
        public readonly int tilesCount;
        public readonly int timeToCompleteInSeconds;
        public EvLevelStarted(ElementId id, int tilesCount, int timeToCompleteInSeconds)
        {
            this.id = id;
            this.tilesCount = tilesCount;
            this.timeToCompleteInSeconds = timeToCompleteInSeconds;
        }
    }

    /// <summary>
    /// Broadcast with true by MechanicControllerBase.ScheduleComplete once a mechanic's goal is
    /// met.
    /// </summary>
    public struct EvLevelGoalReached
    {
        public bool goalReached;
        public EvLevelGoalReached(bool goalReached)
        {
            this.goalReached = goalReached;
        }
    }

    public struct EvCompleteLevel
    {
        public bool failed;
        public EvCompleteLevel(bool failed)
        {
            this.failed = failed;
        }
    }

    /// <summary>
    /// Handlers fill id and success on the caller's instance; success keeps its default false
    /// unless some handler sets it.
    /// </summary>
    public class SyncCurrentActiveLevel
    {
        public ElementId id;
        public bool success;
    }

    public struct EvLevelCompleted
    {
        public readonly ElementId id;
        public readonly bool failed;
        public readonly LevelStats stats;
        public readonly bool keepLevelFeature;
        public EvLevelCompleted(ElementId id, bool failed, LevelStats stats, bool keepLevelFeature)
        {
            this.id = id;
            this.failed = failed;
            this.stats = stats;
            this.keepLevelFeature = keepLevelFeature;
        }
    }

    public struct EvLevelStateChanged
    {
        public readonly bool active;
        public EvLevelStateChanged(bool active)
        {
            this.active = active;
        }
    }

    /// <summary>
    /// Follows the same pattern: a handler writes active into the caller's instance, which
    /// otherwise stays false.
    /// </summary>
    public class SyncLevelState
    {
        public bool active;
    }

    /// <summary>
    /// These messages carry no data; the type alone is the signal, as with the activation and
    /// deactivation requests below.
    /// </summary>
    public struct EvInitSharedConfig
    {
    }

    public struct EvActivateLevel
    {
    }

    public struct EvDeactivateLevel
    {
    }

    public struct EvLevelDeactivated
    {
    }

    public struct EvDeactivateLevelFeatures
    {
    }

    public struct EvTileMatchingStarted
    {
    }
}
