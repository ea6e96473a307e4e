/*
 * Empty event struct; receivers can tell it only by type.
 */
namespace Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views
{
    public struct EvClueItemMoved
    {
    }
}
