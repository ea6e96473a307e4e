/*
 * Empty event struct; the type itself is the message.
 */
namespace Assets.Scripts.Story
{
    public struct EvCutSceneComplete
    {
    }
}
