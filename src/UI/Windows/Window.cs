/*
 * Base class for UI windows, with state held in Animator bools such as Opened, Closed, Hidden and
 * the direction flags. Awake caches components and disables the raycaster, so the window ignores
 * input until OnOpened re-enables it and broadcasts EvWindowOpened. Close works only once, guarded
 * by the Closed bool: it broadcasts EvWindowClosed, drops input and plays the close sound. Start
 * plays the open sound, OnDestroy reports destruction, and any enabled window closes on
 * EvCloseAllWindows. Subclasses that override Awake, OnEnable, OnDisable, Start or OnDestroy call
 * base.
 */
using Assets.Scripts.UI.Actions;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows {
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(WorldCameraCanvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    [RequireComponent(typeof(AudioActions))]
    [RequireComponent(typeof(UserActions))]
    public class Window : MonoBehaviour {
        public bool canBeClosedByButtonBack;
        public Sound soundOnOpen;
        public Sound soundOnClose;
        public bool requireFader;

        public WindowID id;

        public ToggleUIAction locationTopHUDAction;
        public UIOption[] hideOptions;

        public UnityEvent forwardActionsOnClose;
        public UnityEvent backwardActionsOnClose;

        public ToggleUIAction locationBottomHUDAction;

        [CanBeNull]
        public HUDState prevHUDStateOrNull { get; set; }

        public bool CanBeClosedByButtonBack {
            get { return canBeClosedByButtonBack; }
            set { canBeClosedByButtonBack = value; }
        }

        protected Animator animator;
        private GraphicRaycaster raycaster;
        private Canvas canvas;

        public bool Opened {
            // Reads the animator, so it is valid only after Awake has cached it.
            get { return animator.GetBool("Opened"); }
            private set { animator.SetBool("Opened", value); }
        }

        protected virtual void Awake() {
            // caching
            animator = GetComponent<Animator>();
            raycaster = GetComponent<GraphicRaycaster>();
            // Input stays off from Awake until OnOpened, so a window cannot be clicked while it
            // animates in.
            raycaster.enabled = false;
            // The same canvas backs SortingOrder and SortingLayerId.
            canvas = GetComponent<Canvas>();
        }

        public void SetOpenDirection(Direction dir) {
            // Only Left sets a flag. Any other direction leaves the animator's default opening.
            if (dir == Direction.Left) {
                animator.SetBool("OpenFromLeft", true);
            }
        }

        public void Close(Direction dir) {
            if (dir == Direction.Left) {
                // The direction flag is set before Close sets Closed, so both are in place in the
                // same call.
                animator.SetBool("CloseToLeft", true);
            }

            Close();
        }

        protected virtual void OnEnable() {
            EventManager.Subscribe<EvCloseAllWindows>(OnCloseAllWindows);
        }

        protected virtual void OnDisable() {
            EventManager.Unsubscribe<EvCloseAllWindows>(OnCloseAllWindows);
        }

        protected virtual void Start() {
            EventManager.Broadcast(new EvPlaySound(soundOnOpen));
        }

        protected virtual void OnDestroy() {
            EventManager.Broadcast(new EvWindowDestroyed(this));
        }

        public virtual void OnOpened() {
            raycaster.enabled = true;
            Opened = true;
            EventManager.Broadcast(new EvWindowOpened(id));
        }

        private void CloseByX() {
            animator.SetBool("ClosedByX", true);
            Close();
        }

        public void CloseWithForwardActions() {
            Close();
            // The forward actions run after Close even if the window was already closed, because
            // the guard inside Close does not cover them.
            forwardActionsOnClose.Invoke();
        }

        public void CloseWithBackwardActions() {
            Close();
            backwardActionsOnClose.Invoke();
        }

        public void CloseWithBackwardActionsByX() {
            CloseByX();
            backwardActionsOnClose.Invoke();
        }

        public void Close() {
            // Repeated calls, such as a button close followed by EvCloseAllWindows, broadcast and
            // play the sound only once.
            if (!animator.GetBool("Closed")) {
                animator.SetBool("Closed", true);
                EventManager.Broadcast(new EvWindowClosed(this));
                raycaster.enabled = false;
                EventManager.Broadcast(new EvPlaySound(soundOnClose));
            }
        }

        public int SortingOrder {
            get { return canvas.sortingOrder; }

            set { canvas.sortingOrder = value; }
        }

        public int SortingLayerId {
            get { return canvas.sortingLayerID; }
        }

        /// <summary>
        /// Hides or shows the window without closing it; input follows visibility.
        /// </summary>
        internal void ToggleVisibility(bool visible) {
            raycaster.enabled = visible;
            animator.SetBool("Hidden", !visible);
        }

        private void OnCloseAllWindows(EvCloseAllWindows ev) {
            Close();
        }
    }
}
