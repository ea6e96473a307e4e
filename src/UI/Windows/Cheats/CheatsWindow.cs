/*
 * Debug window that toggles an FPS counter. Start adopts any FPSHUD already in the scene. Each
 * toggle then either destroys the tracked counter or instantiates a new one from the prefab.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Tools;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Cheats
{
    public class CheatsWindow : Window
    {
        [GameObject(typeof(FPSHUD), true)]
        public GameObject fpsCounterPrefab;

        private FPSHUD fpsCounterOrNull;

        protected override void Start()
        {
            base.Start();
            // Picking up an existing counter makes the first toggle remove it rather than add a
            // second one.
            fpsCounterOrNull = FindObjectOfType<FPSHUD>();
        }

        public void ToggleFpsCounter()
        {
            // Unity's object truthiness also treats an already destroyed counter as absent.
            if (fpsCounterOrNull)
            {
                Destroy(fpsCounterOrNull.gameObject);
                fpsCounterOrNull = null;
            }
            else
            {
                fpsCounterOrNull = Instantiate(fpsCounterPrefab).GetComponent<FPSHUD>();
            }
        }
    }
}
