/*
 * Serializable progress records: a case holds chapters by index, each chapter holds level stats by
 * index, and star totals are summed upward.
 */
using System;
using System.Linq;

namespace Assets.Scripts.Gameplay.UserProfile
{
    [Serializable]
    public class CaseStats
    {
        public ChapterStats[] chapterStats = new ChapterStats[0];
        public byte currentChapterId;

        public int MaxAvaialbleLevel(ElementId levelId)
        {
            // A chapter past the end of the array counts as having no available levels, so the
            // result is 0.
            if (chapterStats.Length > levelId.ChapterId)
            {
                return chapterStats[levelId.ChapterId].MaxAvailableLevel;
            }

            return 0;
        }

        public int GetStars()
        {
            return chapterStats.Sum(chapter => chapter.GetStars());
        }
    }

    [Serializable]
    public class ChapterStats
    {
        public LevelStats[] levelStats = new LevelStats[0];
        public StoryLineState storyLineState = new StoryLineState(new ElementId(CaseId.WDM, 0, 0, StoryPointType.None), 0, 0);

        /// <summary>
        /// Counts the levels with at least one star rather than finding the highest index; stars of
        /// 3, 0 and 2 give 2.
        /// </summary>
        public int MaxAvailableLevel => levelStats.Count(l => l.stars > 0);

        public LevelStats GetLevelStats(int levelIndex)
        {
            return (levelStats.Length > levelIndex) ? levelStats[levelIndex] : LevelStats.Empty;
        }

        public void UpdateLevelStats(int levelIndex, LevelStats value)
        {
            if (levelStats.Length <= levelIndex)
            {
                // Array.Resize keeps existing entries. Only the slot at levelIndex is set to
                // LevelStats.Empty; any other new slots keep the array default.
                Array.Resize(ref levelStats, levelIndex + 1);
                levelStats[levelIndex] = LevelStats.Empty;
            }

            var stats = levelStats[levelIndex];

            // Score and stars keep the best value, while attemptsCount is overwritten: a stored
            // 500 with 2 stars plus a new 300 with 3 stars gives 500 and 3.
            stats.score = Math.Max(stats.score, value.score);
            stats.stars = Math.Max(stats.stars, value.stars);
            stats.attemptsCount = value.attemptsCount;
            levelStats[levelIndex] = stats;
        }

        public void SetMysteryBoxOpened(int levelIndex)
        {
            if (levelStats.Length <= levelIndex)
            {
                Array.Resize(ref levelStats, levelIndex + 1);
                levelStats[levelIndex] = LevelStats.Empty;
            }

            levelStats[levelIndex].mysteryBoxReceived = true;
        }

        public int GetStars()
        {
            return levelStats.Sum(level => level.stars);
        }
    }
}
