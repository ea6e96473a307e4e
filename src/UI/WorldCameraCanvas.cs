/*
 * Points the canvas at the main camera on Start and, if overrideScaleModeForTablets is set, picks
 * the scaler's match mode from the camera aspect once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// link an overlay canvas to a camera
    /// </summary>
    [RequireComponent(typeof(CanvasScaler))]
    [RequireComponent(typeof(Canvas))]
    public class WorldCameraCanvas : MonoBehaviour
    {
        public bool overrideScaleModeForTablets;
        CanvasScaler canvasScaler;
        Canvas canvas;

        private void Awake()
        {
            // Both components are guaranteed by the RequireComponent attributes, so these lookups
            // find them.
            canvas = GetComponent<Canvas>();
            canvasScaler = GetComponent<CanvasScaler>();
        }

        void Start()
        {
            canvas.worldCamera = Camera.main;
            ValidateScreenMatchMode();
        }

        private void ValidateScreenMatchMode()
        {
            if (overrideScaleModeForTablets)
            {
                // Aspect is width divided by height: a 3:4 portrait tablet (0.75) gets Expand,
                // while a 9:16 portrait phone (0.5625) gets MatchWidthOrHeight.
                canvasScaler.screenMatchMode = Camera.main.aspect > 0.7 ? CanvasScaler.ScreenMatchMode.Expand : CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            }
        }
    }
}
