/*
 * Event struct carrying one readonly bool, set by its constructor.
 */
namespace Assets.Scripts.UI
{
    public struct EvTogglePins
    {
        public readonly bool enabled;

        public EvTogglePins(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
