/*
 * Generic event slots a story point can raise; None is 0.
 */
namespace Assets.Scripts.Story
{
    public enum StoryPointEvent
    {
        None = 0,

        Event1,
        Event2,
        Event3,
    }
}
