/*
 * Contract for a scene object that plays a story point step by step and starts from a set camera
 * marker.
 */
using Assets.Scripts.Gameplay.CameraMotions;

namespace Assets.Scripts.Story
{
    public interface IStoryObject
    {
        /// <summary>
        /// Activate storyPoint step
        /// </summary>
        /// <param name="state"></param>
        void Activate(CmdShowStoryObject cmd, StoryLineState state);

        /// <summary>
        /// Unsubscribe from all events, hide all narratives
        /// Deinit MonoBehaviour
        /// </summary>
        void Dispose();
        
        /// <summary>
        /// Number of steps this object defines for its story point.
        /// </summary>
        int StepsCount { get; }

        CameraMarkerDesc InitialCameraPosition { get; }
    }
}
