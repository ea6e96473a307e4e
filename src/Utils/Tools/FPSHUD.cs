/*
 * Shows a frames-per-second readout, averaged over updateInterval seconds and colored by speed.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils.Tools
{
    public class FPSHUD : MonoBehaviour
    {
        public float updateInterval = 0.5f;
        [NotNull] public Text text;

        private float accum;
        private int frames;
        private float timeLeftForNextUpdate;

        private void OnEnable()
        {
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        private void Start()
        {
            timeLeftForNextUpdate = updateInterval;
        }

        private void OnUpdate(EvUpdate ev)
        {
            timeLeftForNextUpdate -= Time.deltaTime;
            // Adds this frame's rate scaled by timeScale, and the shown value is the mean over the
            // counted frames. For example, 30 frames of 1/60 s at timeScale 1 over 0.5 s give
            // "60.00 FPS" in green.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            if (timeLeftForNextUpdate <= 0)
            {
                var fps = accum / frames;
                this.text.text = string.Format("{0:F2} FPS", fps);
                if (fps < 10)
                    this.text.color = Color.red;
                else if (fps < 30)
                    this.text.color = Color.yellow;
                else
                    this.text.color = Color.green;

                // Restarts the window; time overshot past zero is dropped, not carried into the
                // next window.
                timeLeftForNextUpdate = updateInterval;
                accum = 0;
                frames = 0;
            }
        }
    }
}
