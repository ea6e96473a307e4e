/*
 * Request objects for synchronous broadcasts, as classes so handlers can write answers that the
 * caller reads back, and the star threshold values they carry.
 */
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Score
{
    public class SyncScoreConfig
    {
        public int scoreForMatch;
    }

    /// <summary>
    /// Score thresholds for one, two and three stars, filled in by ScoreController.
    /// </summary>
    public struct StarProgressParams
    {
        public readonly int scoreFor1stStar; 
        public readonly int scoreFor2ndStar;
        public readonly int scoreFor3rdStar;

        public StarProgressParams(int scoreFor1stStar, int scoreFor2ndStar, int scoreFor3rdStar)
        {
            this.scoreFor1stStar = scoreFor1stStar;
            this.scoreFor2ndStar = scoreFor2ndStar;
            this.scoreFor3rdStar = scoreFor3rdStar;
        }
    }

    public class SyncRequestProgressParams
    {
        public StarProgressParams progress;
    }
}
