/*
 * Shows a dialog as a story step. The required DialogConfig is cached in Awake, and Activate
 * broadcasts EvShowDialog with that config and the state. An EvDialogShown whose id equals the
 * config's id reports completion to the command and destroys the object. The listener is active
 * from OnEnable to OnDisable, whether or not Activate has run.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
    /// <summary>
    /// Carries a dialog id; the constructor leaves cfg null.
    /// </summary>
    public class SyncDialogConfig
    {
        public DialogId dialogId;
        public DialogConfig cfg;

        public SyncDialogConfig(DialogId dialogId)
        {
            this.dialogId = dialogId;
        }
    }

    [RequireComponent(typeof(DialogConfig))]
    public class StoryObjectDialog: MonoBehaviour, IStoryObject
    {
        private DialogConfig cfg;
        private CmdShowStoryObject cmdOrNull;

        private void Awake()
        {
            cfg = GetComponent<DialogConfig>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvDialogShown>(OnDialogShown);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvDialogShown>(OnDialogShown);
        }

        private void OnDialogShown(EvDialogShown ev)
        {
            if (cfg.id == ev.id)
            {
                MarkComplete();
            }
        }

        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            if (cfg != null)
            {
                EventManager.Broadcast(new EvShowDialog(cfg, state));
            }
            else
            {
                // Without a config there is nothing to show, so it completes at once instead of
                // waiting for an EvDialogShown.
                Debug.LogWarningFormat("Dialog not found for story point {0}", state.storyPoint);
                MarkComplete();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Reads the component directly when Awake has not cached it yet; a config with three steps
        /// gives 3.
        /// </summary>
        public int StepsCount => !cfg ? GetComponent<DialogConfig>().steps.Length : cfg.steps.Length;
        public CameraMarkerDesc InitialCameraPosition
        {
            get
            {
                var cfg = (this.cfg != null) ? this.cfg : GetComponent<DialogConfig>();
                if (cfg.overrideCamera)
                {
                    // Uses the first step's cameraIndex, so steps[0].cameraIndex of 2 yields
                    // cameraMarkers[2]; the config needs at least one step here.
                    return cfg.cameraMarkers[cfg.steps[0].cameraIndex];
                }

                return new CameraMarkerDesc(CameraMarkerID.None, 0f);
            }
        }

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
