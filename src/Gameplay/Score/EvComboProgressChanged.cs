/*
 * Event payload that carries the current combo progress as a float.
 */
namespace Assets.Scripts.Gameplay.Score
{
    public struct EvComboProgressChanged
    {
        public float progress;

        public EvComboProgressChanged(float progress)
        {
            this.progress = progress;
        }
    }
}
