/*
 * An event struct with one readonly flag, fixed when it is constructed.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public struct EvToggleGraphicsForRenderToTexture
    {
        public readonly bool enabled;

        public EvToggleGraphicsForRenderToTexture(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
