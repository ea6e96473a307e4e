/*
 * Shows the stars earned in the current case and chapter as "earned/total" strings, with the
 * totals taken from GameplaySettings. Each refresh uses synchronous broadcasts to ask for the
 * current chapter, then for the star counts of its case and of the chapter. It refreshes on start,
 * when a location is activated, and when level stats change with at least one star.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    public class StarsCounter : MonoBehaviour
    {
        public UnityEventString starsProgressInCase;
        public UnityEventString starsProgressInChapter;

        private void OnEnable()
        {
            EventManager.Subscribe<EvLevelStatsChanged>(OnLevelStatsChanged);
            EventManager.Subscribe<EvLocationActivated>(OnActivateLocation);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvLevelStatsChanged>(OnLevelStatsChanged);
            EventManager.Unsubscribe<EvLocationActivated>(OnActivateLocation);
        }

        private void Start()
        {
            UpdateProgress();
        }

        private void OnActivateLocation(EvLocationActivated ev)
        {
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            var chapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
            var caseStats = EventManager.SyncBroadcast(new SyncCaseStarsStats(chapter.caseId));
            // With 7 stars earned and a case total of 15, this sends "7/15".
            starsProgressInCase.Invoke($"{caseStats.starsCount}/{GameplaySettings.starsCountInCase}");
            var chapterStats = EventManager.SyncBroadcast(new SyncChapterStarsStats(chapter.caseId, chapter.chapterId));
            starsProgressInChapter.Invoke($"{chapterStats.starsCount}/{GameplaySettings.starsCountInChapter}");
        }

        private void OnLevelStatsChanged(EvLevelStatsChanged ev)
        {
            if (ev.stats.stars > 0)
            {
                UpdateProgress();
            }
        }
    }
}
