/*
 * Generic event slots a cutscene can raise, numbered 1 to 5 after None.
 */
namespace Assets.Scripts.Story.CutScenes
{
    public enum CutSceneEvent
    {
        None = 0,

        Event1,
        Event2,
        Event3,
        Event4,
        Event5,
    }
}
