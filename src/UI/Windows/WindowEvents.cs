/*
 * WindowOpenState is an animator state behaviour that calls Window.OnOpened once. It fires when
 * the state's normalized time reaches 1 while layer 0 is not in a transition, or on state exit,
 * whichever comes first. The remaining types are message payloads for EventManager. Ev structs are
 * broadcast, while Sync classes are passed to SyncBroadcast and carry fields that responders fill
 * in, such as opened, window, success or isEmpty.
 */
using Assets.Scripts.Gameplay;
using Assets.Scripts.UI.Scroll;
using Assets.Scripts.UI.Windows.Common;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.UI.Windows
{
    public class WindowOpenState : StateMachineBehaviour
    {
        /// <summary>
        /// Never reset in this class, so after the first report later entries into the state on
        /// this instance do not call OnOpened again.
        /// </summary>
        private bool reported;
        
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Fires once the state has played through and layer 0 is not blending into another
            // state.
            if (stateInfo.normalizedTime >= 1f && !animator.IsInTransition(0) && !reported)
            {
                ReportOpening(animator);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Exiting before the time check fires still reports, so OnOpened is not skipped when
            // the state is left early.
            ReportOpening(animator);
        }

        private void ReportOpening(Animator animator)
        {
            if (!reported)
            {
                // Searches this object and its parents. If no window is found, the behaviour still
                // marks itself reported.
                var window = animator.gameObject.GetComponentInParent<Window>();
                if (window)
                {
                    window.OnOpened();
                }

                reported = true;
            }
        }
    }

    public struct EvToggleWindowsFader
    {
        public bool enabled;
        public int sortingOrder;
        public int sortingLayerId;

        /// <summary>
        /// Omitted arguments give sorting order 0 and layer id 0, which WindowsFader applies even
        /// when disabling.
        /// </summary>
        public EvToggleWindowsFader(bool enabled, int sortingOrder = 0, int sortingLayerId = 0)
        {
            this.enabled = enabled;
            this.sortingOrder = sortingOrder;
            this.sortingLayerId = sortingLayerId;
        }
    }

    public struct EvWindowOpened
    {
        public readonly WindowID id;

        public EvWindowOpened(WindowID id)
        {
            this.id = id;
        }
    }

    public struct EvWindowClosed
    {
        public Window window;

        public EvWindowClosed(Window window)
        {
            this.window = window;
        }
    }

    internal struct EvWindowDestroyed
    {
        public Window window;

        public EvWindowDestroyed(Window window)
        {
            this.window = window;
        }
    }

    public struct EvCloseWindow
    {
        public readonly WindowID id;

        public EvCloseWindow(WindowID id)
        {
            this.id = id;
        }
    }

    public class SyncIsWindowOpened
    {
        public WindowID id;
        public bool opened;

        public SyncIsWindowOpened(WindowID id)
        {
            this.id = id;
        }
    }

    public class SyncIsCurrentWindowHandleButtonBack
    {
        public bool success;
    }

    public class SyncNeedOpenWindowOnBackButton
    {
        /// <summary>
        /// Starts as an empty list so responders can append to it directly.
        /// </summary>
        public System.Collections.Generic.List<WindowID> list = new System.Collections.Generic.List<WindowID>();
    }

    public class SyncOpenWindow
    {
        public WindowID id;
        public Window window;

        public SyncOpenWindow(WindowID id)
        {
            this.id = id;
        }
    }

    public class SyncCloseWindow
    {
        public WindowID id;
        public Window window;

        public SyncCloseWindow(WindowID id)
        {
            this.id = id;
        }
    }

    public class SyncWindowsQueueState
    {
        public bool isEmpty;
    }

    public struct EvWindowsQueueStateChanged
    {
        public bool isEmpty;

        public EvWindowsQueueStateChanged(bool isEmpty)
        {
            this.isEmpty = isEmpty;
        }
    }

    /// <summary>
    /// A marker with no data; every enabled Window closes when it is broadcast.
    /// </summary>
    public struct EvCloseAllWindows
    {
    }
}
