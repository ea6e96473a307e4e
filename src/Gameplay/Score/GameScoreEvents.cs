/*
 * Event payloads for score changes, per-match scoring statistics and combo promotions, broadcast
 * by ScoreController and ComboController.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils.Collections;

namespace Assets.Scripts.Gameplay.Score
{
    public struct EvScoreChanged
    {
        public readonly int starsCount;
        public readonly int score;
        public readonly float progress;

        /// <summary>
        /// Parameter order is progress, stars, score, unlike the field order.
        /// </summary>
        public EvScoreChanged(float progress, int starsCount, int score)
        {
            this.starsCount = starsCount;
            this.score = score;
            this.progress = progress;
        }
    }
    
    public struct EvTilesMatchStatistics
    {
        public readonly Tuple2<Tile, Tile> tiles;
        public readonly MatchReason reason;
        /// <summary>
        /// Already multiplied by the combo; combo is the multiplier used for this match, before any
        /// promotion the match causes.
        /// </summary>
        public readonly int score;
        public readonly int combo;

        public EvTilesMatchStatistics(Tuple2<Tile, Tile> tiles, MatchReason reason, int score, int combo)
        {
            this.tiles = tiles;
            this.reason = reason;
            this.score = score;
            this.combo = combo;
        }
    }

    /// <summary>
    /// Carries no data; sent on each combo promotion, including at the x5 cap.
    /// </summary>
    public struct EvComboIncreased
    {
    }
}
