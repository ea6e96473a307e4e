/*
 * Shows how many stars a level has earned. Init stores the level id, and Start reads that level's
 * stats through a synchronous broadcast and activates that many star objects.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.LevelStart
{
    public class StarsWidget : MonoBehaviour
    {
        public GameObject[] stars;

        private ElementId id;

        public void Init(ElementId levelId)
        {
            this.id = levelId;
        }

        private void Start()
        {
            var levelStats = EventManager.SyncBroadcast(new SyncLevelStats(id)).levelStats;
            var starsCount = levelStats.stars;
            // Star i is shown when i is below the earned count. For example, 2 stars with 3
            // objects shows indices 0 and 1 and hides 2.
            for (var i = 0; i < stars.Length; i++)
                stars[i].SetActive(i < starsCount);
        }
    }
}
