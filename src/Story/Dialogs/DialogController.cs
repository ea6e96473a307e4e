/*
 * Turns each show-dialog event into an ordered chain of commands on one executor. The chain
 * creates and shows the background and hides the location, then switches the music. Next come the
 * selected dialog view's activation, show, optional camera motion, dispose and deactivation.
 * Teardown follows in reverse, and the chain ends with a dialog-shown event. Nothing runs directly
 * in the handler: every step is appended to the executor in this order, so a new dialog's commands
 * queue behind any earlier dialog's.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Gameplay.UserProfile;

namespace Assets.Scripts.Story.Dialogs
{
    /// <summary>
    /// Carries the dialog configuration and the story line state that are passed unchanged to the
    /// view's Show.
    /// </summary>
    public struct EvShowDialog
    {
        public readonly DialogConfig cfg;
        public readonly StoryLineState state;

        public EvShowDialog(DialogConfig cfg, StoryLineState state)
        {
            this.cfg = cfg;
            this.state = state;
        }
    }

    /// <summary>
    /// Raised as the last queued command of a dialog, after its background and location have been
    /// restored.
    /// </summary>
    public struct EvDialogShown
    {
        public readonly DialogId id;

        public EvDialogShown(DialogId id)
        {
            this.id = id;
        }
    }

    public class DialogController : MonoBehaviour
    {
        [NotNull] public DialogView normalDialogView;
        [NotNull] public DialogView narrativeDialogViewBottom;
        [NotNull] public DialogView advancedNarrativeDialogView;
        [NotNull] public DialogViewScene cutSceneDialogView;
        
        /// <summary>
        /// Created in Awake and disposed in OnDestroy, it holds the commands for every dialog this
        /// controller shows.
        /// </summary>
        private Executor executor;
        
        private void Awake()
        {
            executor = new Executor("DialogController");
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvShowDialog>(OnShowDialog);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvShowDialog>(OnShowDialog);
        }
        
        private void OnDestroy()
        {
            executor.Dispose();
        }

        private void OnShowDialog(EvShowDialog ev)
        {
            DialogConfig cfg = ev.cfg;

            if (cfg.blurBack)
            {
                // Queued before the location is hidden so the screenshots still capture the
                // location.
                executor.AddCommand(new CmdBroadcastEvent<EvCreateDialogBackgrounds>(new EvCreateDialogBackgrounds(cfg.cameraMarkers, cfg.blurBack)));
            }

            if (cfg.customBackground != null)
            {
                // Index -1 makes DialogBackground skip the screenshot branch and show the custom
                // sprite.
                executor.AddCommand(new CmdBroadcastEvent<EvSwitchDialogBackground>(new EvSwitchDialogBackground(-1, cfg.customBackground)));
            }

            // The location is hidden whenever a blurred or custom background will cover it, and
            // the same condition below shows it again.
            if (cfg.customBackground != null || cfg.blurBack)
            {
                executor.AddCommand(new CmdBroadcastEvent<EvToggleLocation>(new EvToggleLocation(false)));
            }

            if (!cfg.dontSwitchMusic)
            {
                // Switches to the dialog's theme before the view appears; the matching reset to
                // MusicTheme.None is queued after the view finishes.
                executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(cfg.musicTheme, false)));
            }

            ShowDialog(cfg, ev.state);

            if (!cfg.dontSwitchMusic)
            {
                executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(MusicTheme.None, false)));
            }

            // Uses the Unity object truth test on customBackground, which follows the same
            // condition as the null check used when the background was set up.
            if (cfg.customBackground || cfg.blurBack)
            {
                executor.AddCommand(new CmdBroadcastEvent<EvHideDialogBackground>(new EvHideDialogBackground()));
                executor.AddCommand(new CmdBroadcastEvent<EvToggleLocation>(new EvToggleLocation(true)));
            }

            executor.AddCommand(new CmdBroadcastEvent<EvDialogShown>(new EvDialogShown(cfg.id)));
        }

        /// <summary>
        /// Picks the view for the dialog type. An unknown type logs a warning and queues no view
        /// commands, but the surrounding background, music and shown-event commands are still
        /// queued.
        /// </summary>
        private void ShowDialog(DialogConfig cfg, StoryLineState state)
        {
            IDialogView dialogView = null;

            switch (cfg.type)
            {
                case DialogType.Normal:
                    dialogView = normalDialogView;
                    break;
                
                case DialogType.NarrativeBottom:
                    dialogView = narrativeDialogViewBottom;
                    break;
                
                case DialogType.CutScene:
                    dialogView = cutSceneDialogView;
                    break;
                
                case DialogType.NarrativeAdvanced:
                    dialogView = advancedNarrativeDialogView;
                    break;
                
                default:
                    Debug.LogWarningFormat("Unknown dialog type {0}", cfg.type);
                    break;
            }

            if (dialogView != null)
            {
                // The view is activated before Show so its own event subscriptions are live while
                // the dialog runs.
                executor.AddCommand(new CmdInvokeUnityAction<bool>(dialogView.gameObject.SetActive, true));
                if (cfg.disableFaderOnStart)
                {
                    executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(new EvToggleUI(UIVisibilityGroup.ScreenFader, false, false)));
                }
                // The view receives a callback, and DialogView invokes it through its own executor
                // once the last step has been passed.
                executor.AddCommand(new CmdInvokeUnityActionWithCallback<Tuple2<DialogConfig, StoryLineState>>(dialogView.Show, new Tuple2<DialogConfig, StoryLineState>(cfg, state)));

                if (cfg.playDialogDisappearCamera)
                {
                    executor.AddCommand(new CmdPlayCameraMotion(cfg.cameraOnDialogDisappear));
                }
                
                // Dispose destroys the hero instances before the view object is deactivated.
                executor.AddCommand(new CmdInvokeUnityAction(dialogView.Dispose));
                executor.AddCommand(new CmdInvokeUnityAction<bool>(dialogView.gameObject.SetActive, false));
            }
        }
    }
}
