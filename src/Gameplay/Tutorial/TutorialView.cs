/*
 * Drives the on-screen presentation of one tutorial step by queuing commands on a private Executor
 * rather than acting at once. Show, Hide and HideButStayUI each append a sequence. Show clears old
 * content, sets up the slots and tap handling from the step description, waits, may move the
 * camera, pauses the game timer, and then reveals the view, text and masks together. The appeared
 * flag is set by the last command Show queues and cleared by both clear methods, so OnScreenTap
 * forwards taps only once the step has fully appeared. UpdateAnchor looks up each anchor through a
 * synchronous event and turns its RectTransform or collider into the rect used for the arrow and
 * the fader mask.
 */
using System.Linq;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.CameraMotions.Commands;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Assets.Scripts.Gameplay.Tutorial
{
    [RequireComponent(typeof(Animator))]
    public class TutorialView : MonoBehaviour
    {
        [NotNull] public DialogTextFadeEffect textEffect;
        [NotNull] public GameObject slotLeft;
        [NotNull] public GameObject slotRight;
        [NotNull] public TutorialArrow uiArrow;
        [NotNull] public TutorialFader fader;
        [NotNull] public GameObject tapHandler;
        private Animator animator;

        /// <summary>
        /// Invoked from InitView with true when the step ends on a screen or anchor tap, so
        /// listeners can switch tap completion on or off.
        /// </summary>
        public Utils.UnityEventBool completeByScreenTap;

        private readonly Executor executor = new Executor("TutorialView");
        /// <summary>
        /// Holds the glow object turned on by the latest anchor that asked for one, so
        /// DeactivateGlow can turn it off at the next clear.
        /// </summary>
        private GameObject glowOrNull;
        private bool appeared;
        /// <summary>
        /// Copied from the step in InitView and read by HideView to decide whether the tap handler
        /// stays active after hiding.
        /// </summary>
        private bool blockInputOnExit;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnDestroy()
        {
            executor.Dispose();
        }

        private void DeactivateGlow()
        {
            if (glowOrNull)
            {
                glowOrNull.SetActive(false);
                glowOrNull = null;
            }
        }

        public void Show([NotNull] TutorialStepDesc desc)
        {
            // Reset state before any sync/async calls
            executor.AddCommand(new CmdInvokeUnityAction(ClearContent));

            executor.AddCommand(new CmdInvokeUnityAction<TutorialStepDesc>(InitView, desc));

            // The delay comes after InitView, so the slot and tap-handler setup is already in
            // place while waiting.
            executor.AddCommand(new CmdPause(desc.delayOnStartInMS));

            if (desc.overrideCamera)
            {
                executor.AddCommand(new CmdMoveCameraToMarkerFast(desc.initialCameraPosition));
            }

            // Pause game timer
            executor.AddCommand(new CmdBroadcastEvent<EvToggleGameTimer>(new EvToggleGameTimer(false)));

            // Appear (while dialog is typing the letters)
            var parallel = new CmdParallel();
            parallel.AddCommand(new CmdToggleUI(UIVisibilityGroup.TutorialView, true));
            parallel.AddCommand(new CmdInvokeUnityAction<string>(textEffect.PlayEffect, desc.textId));
            // Fader visibility and masks are rebuilt here, after ClearContent at the start of Show
            // has removed the previous step's masks and arrow.
            parallel.AddCommand(new CmdInvokeUnityAction<TutorialStepDesc>(UpdateFaderAndArrow, desc));
            executor.AddCommand(parallel);
            // Tutorial view ready to compete on tap
            executor.AddCommand(new CmdInvokeUnityAction(AppearenceCompleted));
        }

        /// <summary>
        /// Resumes the game timer and removes the glow, masks and arrow. Unlike Hide, it keeps the
        /// dialog text and leaves the TutorialView UI group visible, and only the fader group is
        /// hidden.
        /// </summary>
        public void HideButStayUI()
        {
            executor.AddCommand(new CmdBroadcastEvent<EvToggleGameTimer>(new EvToggleGameTimer(true)));
            executor.AddCommand(new CmdInvokeUnityAction(ClearContentExceptUI));
            executor.AddCommand(new CmdInvokeUnityAction(HideView));

            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.TutorialFader, false));
        }

        /// <summary>
        /// Full teardown: resumes the timer, clears the text and overlays, then hides the view and
        /// fader UI groups together.
        /// </summary>
        public void Hide()
        {
            executor.AddCommand(new CmdBroadcastEvent<EvToggleGameTimer>(new EvToggleGameTimer(true)));
            executor.AddCommand(new CmdInvokeUnityAction(ClearContent));
            executor.AddCommand(new CmdInvokeUnityAction(HideView));

            var parallel = new CmdParallel();
            parallel.AddCommand(new CmdToggleUI(UIVisibilityGroup.TutorialView, false));
            parallel.AddCommand(new CmdToggleUI(UIVisibilityGroup.TutorialFader, false));
            executor.AddCommand(parallel);
        }

        private void InitView(TutorialStepDesc desc)
        {
            slotLeft.SetActive(desc.align == HeroAnimationAlign.Left);
            slotRight.SetActive(desc.align == HeroAnimationAlign.Right);
            animator.SetBool("Left", desc.align == HeroAnimationAlign.Left);

            // Example: a step whose deactivation conditions include an EventTrigger with
            // ScreenOrAnchorTap gives true, while a step with only other condition types, or with
            // none, gives false.
            var waitForScreenTaps = desc.deactivationConditions.Any(x =>
                x.type == ConditionType.EventTrigger && x.eventId == EventTriggerId.ScreenOrAnchorTap);
            completeByScreenTap.Invoke(waitForScreenTaps);
            // The tap handler is switched on for every step, whatever waitForScreenTaps is;
            // HideView later decides whether it stays on.
            tapHandler.SetActive(true);
            blockInputOnExit = desc.blockInputOnExit;
        }

        private void HideView()
        {
            // With blockInputOnExit true the tap handler stays active after hiding; otherwise it
            // is switched off.
            tapHandler.SetActive(blockInputOnExit);
            uiArrow.HideArrow();
        }

        private void AppearenceCompleted()
        {
            appeared = true;
        }

        private void ClearContent()
        {
            appeared = false;
            textEffect.Clear();
            DeactivateGlow();
            fader.CleanUp();
            uiArrow.HideArrow();
        }

        private void ClearContentExceptUI()
        {
            appeared = false;
            DeactivateGlow();
            fader.CleanUp();
            uiArrow.HideArrow();
        }

        private void UpdateFaderAndArrow(TutorialStepDesc desc)
        {
            EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.TutorialFader, desc.showFader));

            foreach (var anchor in desc.anchors)
            {
                UpdateAnchor(anchor);
            }
        }

        private void UpdateAnchor(TutorialAnchorDesc desc)
        {
            // Asks listeners for the anchor's scene objects. A null transform is treated as not
            // found, and the anchor then gets no glow, arrow or mask.
            var anchor = EventManager.SyncBroadcast(new SyncTutorialAnchor(desc.anchor));
            if (anchor.transform == null)
            {
                Debug.LogWarningFormat("Anchor not found {0}", desc.anchor);
                return;
            }

            if (desc.showGlow)
            {
                if (anchor.glowEffectOrNull != null)
                {
                    glowOrNull = anchor.glowEffectOrNull;
                    glowOrNull.SetActive(true);
                }
                else
                {
                    Debug.LogWarningFormat("Glow effect not found for tutorial step");
                }
            }

            // Stays a zero-size rect at the origin when the anchor has neither a RectTransform nor
            // a box collider, and the arrow and mask are then built from that.
            Rect rect = new Rect();
            if (anchor.rectTransformOrNull)
            {
                // TransformVector scales the RectTransform's local size into world space, and
                // expandBoundingArea then widens it; the centre is the transform position moved by
                // boundingAreaOffset.
                rect.size = anchor.transform.TransformVector(anchor.rectTransformOrNull.rect.size) + anchor.expandBoundingArea;
                rect.center = anchor.transform.position + anchor.boundingAreaOffset;
            }
            else if (anchor.boxCollider2dOrNull || anchor.boxColliderOrNull)
            {
                // When both collider kinds are present, the 2D box collider is used.
                var bounds = anchor.boxCollider2dOrNull ? anchor.boxCollider2dOrNull.bounds : anchor.boxColliderOrNull.bounds;
                rect.size = bounds.size + anchor.expandBoundingArea;
                rect.center = bounds.center + anchor.boundingAreaOffset;
            }

            if (desc.arrowDir != Direction.None)
            {
                uiArrow.ShowArrow(desc.arrowDir, transform, rect);
            }

            switch (desc.maskType)
            {
                case TutorialMaskType.Rect:
                    // Each mask is keyed by the anchor id passed to the fader.
                    fader.AddRectMask(desc.anchor, rect);
                    break;
                case TutorialMaskType.Round:
                    fader.AddCircleMask(desc.anchor, rect);
                    break;
                case TutorialMaskType.RectMaskWidthX2:
                    fader.AddRectMaskWidthX2(desc.anchor, rect);
                    break;
                case TutorialMaskType.RectMaskEmpty:
                    fader.AddRectEmptyMask(desc.anchor, rect);
                    break;
                default:
                    Debug.LogWarningFormat("Unknown mask type {0}", desc.maskType);
                    break;
            }
        }

        public void OnScreenTap()
        {
            // Taps that arrive before AppearenceCompleted has run, or after a clear, are dropped.
            if (appeared)
            {
                EventManager.Broadcast(new EvScreenTap());
            }
        }
    }
}
