/*
 * A request to show or hide UI, with None as the default 0.
 */
namespace Assets.Scripts.UI.Windows
{
    public enum ToggleUIAction
    {
        None,
        Show,
        Hide
    }
}
