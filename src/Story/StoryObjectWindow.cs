/*
 * Opens a window as a story step. Activate queues three commands on its own executor: an
 * EvPromoteStoryLine broadcast, a CmdShowWindow for the inspector-set id, and a call to
 * MarkComplete. MarkComplete reports completion to the command once and then destroys the game
 * object.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class StoryObjectWindow : MonoBehaviour, IStoryObject
    {
        public WindowID id;
        private CmdShowStoryObject cmdOrNull = null;
        private readonly Executor executor = new Executor(nameof(StoryObjectWindow));
        
        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            executor.AddCommand(new CmdBroadcastEvent<EvPromoteStoryLine>(new EvPromoteStoryLine(state)));
            executor.AddCommand(new CmdShowWindow(id));
            // Queued after CmdShowWindow, so completion is reported only once the executor reaches
            // it.
            executor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
        }

        public void Dispose()
        {
            executor.Dispose();
        }

        public int StepsCount { get; private set; } = 0;
        public CameraMarkerDesc InitialCameraPosition { get; private set; } = default;

        private void MarkComplete()
        {
            if (cmdOrNull != null)
            {
                cmdOrNull.MarkComplete();
                cmdOrNull = null;
            }

            Destroy(gameObject);
        }
    }
}
