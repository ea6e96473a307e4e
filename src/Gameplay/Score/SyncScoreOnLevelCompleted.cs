/*
 * Request filled in by ScoreController when a level ends; a level that was not failed and reached
 * no threshold comes back with one star.
 */
namespace Assets.Scripts.Gameplay.Score
{
    public class SyncScoreOnLevelCompleted
    {
        public bool levelFailed;
        
        public int score;
        public int tileBonus;
        public int timeBonus;
        public int starsCount;
        public float progress;

        public SyncScoreOnLevelCompleted(bool levelFailed)
        {
            this.levelFailed = levelFailed;
        }
    }
}
