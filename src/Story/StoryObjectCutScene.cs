/*
 * Runs a cut scene as a story step. Activate keeps the command, listens for EvCutSceneComplete,
 * hides the location and broadcasts EvPromoteStoryLine with the given state. Any
 * EvCutSceneComplete, with no check against that state, shows the location again, stops listening,
 * reports completion to the command and destroys this game object.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class StoryObjectCutScene: MonoBehaviour, IStoryObject
    {
        private CmdShowStoryObject cmdOrNull = null;
        public int stepsCount = 1;

        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            EventManager.Subscribe<EvCutSceneComplete>(OnCutSceneComplete);
            EventManager.Broadcast(new EvToggleLocation(false));
            EventManager.Broadcast(new EvPromoteStoryLine(state));
        }

        public void Dispose()
        {
            EventManager.Unsubscribe<EvCutSceneComplete>(OnCutSceneComplete);
        }

        /// <summary>
        /// Backed by the inspector field stepsCount, which defaults to 1.
        /// </summary>
        public int StepsCount { get => stepsCount; }
        public CameraMarkerDesc InitialCameraPosition { get; private set; } = default;

        private void MarkComplete()
        {
            EventManager.Broadcast(new EvToggleLocation(true));
            EventManager.Unsubscribe<EvCutSceneComplete>(OnCutSceneComplete);
            Debug.Log("Cut scene completed");
            if (cmdOrNull != null)
            {
                cmdOrNull.MarkComplete();
                // Clearing the reference keeps a repeated call from reporting to the command
                // twice.
                cmdOrNull = null;
            }

            Object.Destroy(gameObject);
        }

        private void OnCutSceneComplete(EvCutSceneComplete ev)
        {
            MarkComplete();
        }
    }
}
