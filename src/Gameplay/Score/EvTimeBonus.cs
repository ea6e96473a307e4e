/*
 * Carries the ratio of bonus time to level time, which ScoreController scales into score.
 */
namespace Assets.Scripts.Gameplay.Score
{
    public struct EvTimeBonus
    {
        public double timeProgress;

        public EvTimeBonus(double timeProgress)
        {
            this.timeProgress = timeProgress;
        }
    }
}
