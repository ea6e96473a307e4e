/*
 * Raises a game flag as a story step. Activate broadcasts EvSetupFlag with the inspector-set flag
 * and true, then marks the command complete in the same call, leaving the game object in place.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class StoryObjectGameFlag : MonoBehaviour, IStoryObject
    {
        public GameFlag flag;

        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            EventManager.Broadcast(new EvSetupFlag(flag, true));
            cmd.MarkComplete();
        }

        public void Dispose() { }

        public int StepsCount { get; private set; } = 0;

        public CameraMarkerDesc InitialCameraPosition { get; private set; } = default;
    }
}
