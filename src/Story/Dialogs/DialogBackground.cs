/*
 * Renders the main camera into textures to make dialog backdrops and shows either one of those
 * screenshots or a supplied sprite behind a dialog. Everything is driven by events. A create
 * request captures one screenshot per camera marker, or a single shot of the current view when
 * there are no markers. A switch request picks a captured sprite by index or falls back to a
 * supplied sprite, and a hide request turns both images off. Start must run before the first
 * create request, because it sets the capture size and the shared render texture that every
 * capture draws into.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Utils;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.UI;
using Assets.Scripts.Story.CutScenes;
using UnityStandardAssets.ImageEffects;
using JetBrains.Annotations;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(WorldCameraCanvas))]
    public class DialogBackground : MonoBehaviour
    {
        /// <summary>
        /// Single render target shared by every capture; it is created at screen size in Start and
        /// released in OnDestroy.
        /// </summary>
        private RenderTexture renderTexture;

        /// <summary>
        /// Screen size is sampled once in Start and reused for every texture and read rectangle, so
        /// a later resolution change is not picked up.
        /// </summary>
        private int width;
        private int height;

        [NotNull] public Image imagePredefined;
        [NotNull] public Image imageScreenshot;

        /// <summary>
        /// Copied onto the main camera's BlurOptimized before each capture, so edits made at
        /// runtime apply to the next capture.
        /// </summary>
        [Range(0, 2)] public int blurDownsample = 1;
        [Range(0, 10f)] public float blurSize = 3;
        [Range(1, 4)] public int blurIterations = 1;

        /// <summary>
        /// Parallel arrays where sprite i wraps texture i, and i is the camera marker index that
        /// dialog steps refer to through cameraIndex.
        /// </summary>
        private Texture2D[] capturedTextures = new Texture2D[0];
        private Sprite[] sprites = new Sprite[0];

        /// <summary>
        /// Both images start hidden so nothing shows until a switch event selects one.
        /// </summary>
        private void Awake()
        {
            imagePredefined.gameObject.SetActive(false);
            imageScreenshot.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvHideDialogBackground>(OnHideDialogBackground);
            EventManager.Subscribe<EvSwitchDialogBackground>(OnSwitchDialogBackground);
            EventManager.Subscribe<EvCreateDialogBackgrounds>(OnCreateDialogBackgrounds);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvHideDialogBackground>(OnHideDialogBackground);
            EventManager.Unsubscribe<EvSwitchDialogBackground>(OnSwitchDialogBackground);
            EventManager.Unsubscribe<EvCreateDialogBackgrounds>(OnCreateDialogBackgrounds);
        }

        private void Start()
        {
            width = Screen.width;
            height = Screen.height;

            renderTexture = new RenderTexture(width, height, 24);
        }

        private void OnDestroy()
        {
            Destroy(renderTexture);
        }

        /// <summary>
        /// Enables blur only for this render, takes the ScreenFader layer out of the culling mask,
        /// renders the main camera into the shared render texture and copies it into
        /// capturedTexture, then restores the camera's blur, target and mask.
        /// </summary>
        private void CaptureScreen(Texture2D capturedTexture, bool blurEnabled)
        {
            var blur = Camera.main.gameObject.GetComponent<BlurOptimized>();
            blur.enabled = blurEnabled;
            blur.downsample = blurDownsample;
            blur.blurSize = blurSize;
            blur.blurIterations = blurIterations;

            var cullingMask = Camera.main.cullingMask;

            // Clears the ScreenFader layer bit so the fader overlay is not baked into the
            // screenshot; the original mask saved above is put back after the read.
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("ScreenFader"));
            Camera.main.targetTexture = renderTexture;
            // ReadPixels copies from RenderTexture.active, so the target must be active before the
            // read; Apply then uploads the pixels so sprites show the new image.
            RenderTexture.active = renderTexture;
            Camera.main.Render();

            capturedTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            capturedTexture.Apply();

            // Without clearing the target and the active texture, the main camera would keep
            // rendering off screen.
            RenderTexture.active = null;

            Camera.main.targetTexture = null;
            blur.enabled = false;
            Camera.main.cullingMask = cullingMask;

            renderTexture.DiscardContents();
        }

        private void OnHideDialogBackground(EvHideDialogBackground ev)
        {
            imagePredefined.gameObject.SetActive(false);
            imageScreenshot.gameObject.SetActive(false);
        }

        private void OnCreateDialogBackgrounds(EvCreateDialogBackgrounds ev)
        {
            // Graphics are toggled off before the capture and back on afterwards, so every
            // screenshot is taken with that state in place.
            EventManager.Broadcast(new EvToggleGraphicsForRenderToTexture(false));

            if (ev.cameraMarkers != null && ev.cameraMarkers.Length > 0)
            {
                CaptureScreens(ev.cameraMarkers, ev.blurBack);
            }
            else
            {
                // With no markers, the current view goes into slot 0, which matches a step
                // cameraIndex of 0.
                ValidateTexture(1);

                var capturedTexture = capturedTextures[0];
                CaptureScreen(capturedTexture, ev.blurBack);

                // The old sprite for this slot is destroyed before the slot is reused so each
                // capture replaces it rather than leaking it.
                Destroy(sprites[0]);
                sprites[0] = Sprite.Create(capturedTexture, new Rect(0, 0, capturedTexture.width, capturedTexture.height), new Vector2(0.5f, 0.5f));
            }

            EventManager.Broadcast(new EvToggleGraphicsForRenderToTexture(true));
        }

        /// <summary>
        /// Saves the location scroll, moves the view to each marker in turn and captures it, then
        /// restores the scroll. For example, three markers fill slots 0, 1 and 2.
        /// </summary>
        private void CaptureScreens(CameraMarkerDesc[] cameraMarkers, bool blurBack)
        {
            // SyncBroadcast returns the current scroll value so the view can be put back after the
            // loop.
            float scrollOld = EventManager.SyncBroadcast<SyncLocationScroll>(new SyncLocationScroll()).value;

            ValidateTexture(cameraMarkers.Length);

            for (int i = 0; i < cameraMarkers.Length; i++)
            {
                EventManager.Broadcast(new EvSetLocationScrollToMarker(cameraMarkers[i]));

                var capturedTexture = capturedTextures[i];
                CaptureScreen(capturedTexture, blurBack);
                Destroy(sprites[i]);
                sprites[i] = Sprite.Create(capturedTexture, new Rect(0, 0, capturedTexture.width, capturedTexture.height), new Vector2(0.5f, 0.5f));
            }

            EventManager.Broadcast(new EvSetLocationScroll(scrollOld));
        }

        /// <summary>
        /// Grows both arrays only when they are too short, and on growth recreates every texture up
        /// to count. The arrays never shrink: after three markers, a later request for one reuses
        /// slot 0 and leaves slots 1 and 2 holding their older captures.
        /// </summary>
        private void ValidateTexture(int count)
        {
            // initialize textures
            if (capturedTextures.Length < count)
            {
                Array.Resize(ref capturedTextures, count);
                Array.Resize(ref sprites, count);

                for (int i = 0; i < count; i++)
                {
                    Destroy(capturedTextures[i]);
                    capturedTextures[i] = new Texture2D(width, height, TextureFormat.RGB24, false);
                }
            }
        }

        /// <summary>
        /// A valid non-negative index shows the matching screenshot. Otherwise the supplied sprite
        /// is shown, and with neither a warning is logged. For example, index -1 with a sprite
        /// shows the predefined image, while index 2 with only two sprites and no custom sprite
        /// logs the warning.
        /// </summary>
        private void OnSwitchDialogBackground(EvSwitchDialogBackground ev)
        {
            if (sprites.Length > ev.index && ev.index != -1)
            {
                imageScreenshot.sprite = sprites[ev.index];
                imagePredefined.gameObject.SetActive(false);
                imageScreenshot.gameObject.SetActive(true);
            }
            else if (ev.sprite != null)
            {
                imagePredefined.sprite = ev.sprite;
                imagePredefined.gameObject.SetActive(true);
                imageScreenshot.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogWarningFormat("Invalid sprite index {0} or empty custom sprite. Cannot switch back.", ev.index);
            }
        }
    }
}
