/*
 * When the window starts, it looks up the current chapter's case and its star stats. It then sends
 * them as one "count/total" string, wrapped in a single-element argument array, to
 * updateStarsCount.
 */
using Assets.Scripts.UI.Windows.SelectCase;
using Assets.Scripts.Utils;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;

namespace Assets.Scripts.UI.Windows.StarsInfo
{
    public class StarsInfoWindow : Window
    {
        public UnityEventObjectsArray updateStarsCount;

        protected override void Start()
        {
            base.Start();

            var caseId = EventManager.SyncBroadcast(new SyncCurrentChapter()).caseId;
            var starStats = EventManager.SyncBroadcast(new SyncCaseStarsStats(caseId));
            updateStarsCount.Invoke(new object[] { $"{starStats.starsCount}/{GameplaySettings.starsCountInCase}" });
        }
    }
}
