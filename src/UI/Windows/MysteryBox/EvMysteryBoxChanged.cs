/*
 * An event struct with no data; its type is the message.
 */
namespace Assets.Scripts.UI.Windows.MysteryBox
{
    public struct EvMysteryBoxChanged
    {
    }
}
