/*
 * An event struct with no fields, recognised by type only.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public struct EvHideDialogBackground
    {
    }
}
