/*
 * Shows or hides a UI visibility group as a story step. Activate queues three commands on its own
 * executor: an EvPromoteStoryLine broadcast, the UI toggle, and a call to MarkComplete.
 * MarkComplete reports to the command once and then destroys the game object.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class StoryObjectToggleUI: MonoBehaviour, IStoryObject
    {
        public UIVisibilityGroup ui;
        public bool enable;
        /// <summary>
        /// When set, the toggle is queued as a CmdToggleUI command; otherwise only an EvToggleUI
        /// broadcast is queued.
        /// </summary>
        public bool waitCompletion = false;
        private CmdShowStoryObject cmdOrNull = null;
        private readonly Executor executor = new Executor(nameof(StoryObjectToggleUI));
        
        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            executor.AddCommand(new CmdBroadcastEvent<EvPromoteStoryLine>(new EvPromoteStoryLine(state)));
            if (waitCompletion)
            {
                executor.AddCommand(new CmdToggleUI(ui, enable));
            }
            else
            {
                executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(new EvToggleUI(ui, enable)));
            }
            executor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
        }

        public void Dispose()
        {
            // With the command dropped, any MarkComplete after Dispose destroys the object without
            // reporting to the command.
            cmdOrNull = null;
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
