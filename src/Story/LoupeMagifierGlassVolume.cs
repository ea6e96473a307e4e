/*
 * Drives a full-screen magnifier effect. On every EvUpdate while the component is enabled, it
 * fetches the loupe's world position through a SyncLoupePosition sync broadcast, projects it with
 * the main camera and normalizes it to the screen. OnRenderImage feeds that center, with radius,
 * distortion and form, into the material and blits the source through it. Start disables the
 * component when image effects are unsupported.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class LoupeMagifierGlassVolume : MonoBehaviour
    {
        public Material mat;
        private Vector2 position;
        [Range(.1f, 2.0f)]
        public float radius = 1.0f;
        [Range(1.0f, 3.0f)]
        public float distortion = 2.0f;
        [Range(0.05f, 0.3f)]
        public float form = 0.2f;

        void OnEnable()
        {
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }
        private void OnDisable()
        {
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        void Start()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }

        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            mat.SetVector("_Center", position);
            mat.SetFloat("_Radius", radius);
            mat.SetFloat("_Distortion", distortion);
            mat.SetFloat("_Form", form);
            Graphics.Blit(sourceTexture, destTexture, mat);
        }

        void OnUpdate(EvUpdate ev)
        {
            var screenPosition = Camera.main.WorldToScreenPoint(EventManager.SyncBroadcast(new SyncLoupePosition()).position);
            // Divides pixels by screen size, so a point at 960,270 on a 1920x1080 screen gives
            // 0.5,0.25.
            position.x = screenPosition.x / Screen.width;
            position.y = screenPosition.y / Screen.height;
        }
    }
}
