/*
 * Event payloads for dialog backgrounds. One carries the camera markers and the blur flag; the
 * other carries a background index and an optional sprite.
 */
using Assets.Scripts.Gameplay.CameraMotions;

namespace Assets.Scripts.Story.Dialogs
{
    public struct EvCreateDialogBackgrounds
    {
        public bool blurBack;
        public CameraMarkerDesc[] cameraMarkers;

        public EvCreateDialogBackgrounds(CameraMarkerDesc[] cameraMarkers, bool blurBack)
        {
            this.cameraMarkers = cameraMarkers;
            this.blurBack = blurBack;
        }
    }

    public struct EvSwitchDialogBackground
    {
        public readonly int index;
        public readonly UnityEngine.Sprite sprite;

        /// <summary>
        /// Both arguments are optional; DialogViewScene passes only the step's cameraIndex, so
        /// sprite stays null.
        /// </summary>
        public EvSwitchDialogBackground(int index = -1, UnityEngine.Sprite sprite = null)
        {
            this.index = index;
            this.sprite = sprite;
        }
    }
}
