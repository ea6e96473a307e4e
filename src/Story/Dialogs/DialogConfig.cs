/*
 * Holds the serialized description of one dialog: an ordered list of per-step states, each naming
 * the speaker, pose, emotion, camera slot and events to raise, plus dialog-wide options for
 * background, music, camera and fader that the controller and view read when the dialog is shown.
 */
using System;
using JetBrains.Annotations;
using Assets.Scripts.Gameplay.CameraMotions;
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Story.CutScenes;

namespace Assets.Scripts.Story.Dialogs
{
    [System.Serializable]
    public class DialogState
    {
        [HideInInspector] public string textId;

        public HeroId heroId;
        public HeroAnimationAlign align;
        public bool switchAnimationInstantly;

        public HeroPoseId pose;
        public HeroEmotion emotion;
        public bool showWatcher;

        /// <summary>
        /// When the dialog blurs its background, this selects the captured screenshot. When it
        /// overrides the camera, this selects the camera marker.
        /// </summary>
        public int cameraIndex;

        public bool cameraMotionEnabled;
        public CameraMotionDesc cameraMotionDesc;

        public StoryPointEvent triggerEvent;
        public CutSceneEvent cutSceneEvent;
    }

    [RequireComponent(typeof(StoryObjectDialog))]
    public class DialogConfig : MonoBehaviour
    {
        /// <summary>
        /// Played in array order. The view reads steps[0] during setup, so a shown dialog needs at
        /// least one step.
        /// </summary>
        public DialogState[] steps = new DialogState[0];
        [HideInInspector] public DialogId id;
        public bool blurBack;
        public DialogType type;
        public bool dontSwitchMusic;
        public MusicTheme musicTheme;
        public Sprite customBackground;
        public bool skipHideAnimation;
        public bool overrideCamera;
        /// <summary>
        /// Captured one screenshot per marker when blurBack is set, and scrolled to directly when
        /// overrideCamera is set.
        /// </summary>
        public CameraMarkerDesc[] cameraMarkers;
        public bool playDialogDisappearCamera;
        public CameraMotionDesc cameraOnDialogDisappear;
        public bool disableFaderOnStart;
        public bool enableFaderOnComplete;
    }
}
