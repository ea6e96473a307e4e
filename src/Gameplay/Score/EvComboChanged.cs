/*
 * Event payload that carries the current combo multiplier as an integer.
 */
namespace Assets.Scripts.Gameplay.Score
{
    public struct EvComboChanged
    {
        public int comboMultiplier;

        public EvComboChanged(int comboMultiplier)
        {
            this.comboMultiplier = comboMultiplier;
        }
    }
}
