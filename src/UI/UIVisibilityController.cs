/*
 * Shows and hides one UI element through two Animator bools and answers visibility queries for any
 * group listed in groups. A toggle only writes ScheduledHidden, the target state. Once the
 * animation reports completion through OnAnimationComplete, that target is copied into Hidden and
 * the settled state is broadcast. A request with skipAnimation sets both bools at once and jumps
 * straight to the final state. Sync queries fold this element's state into shared flags with AND,
 * and the event subscriptions exist only while the component is enabled.
 */
using System;
using System.Linq;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(Animator))]
    public class UIVisibilityController : MonoBehaviour, IAnimated
    {
        /// <summary>
        /// The state the animation is heading toward. Hidden lags behind it until the animation
        /// completes.
        /// </summary>
        private bool ScheduledHidden
        {
            get { return animator.GetBool("ScheduledHidden"); }
            set { animator.SetBool("ScheduledHidden", value); }
        }

        private bool Hidden
        {
            get { return animator.GetBool("Hidden"); }
            set { animator.SetBool("Hidden", value); }
        }

        public UIVisibilityGroup[] groups;

        private Animator animator;
        [CanBeNull] private Canvas canvasOrNull;
        public UIOption[] options;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            canvasOrNull = GetComponent<Canvas>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvToggleUI>(OnToggleUI);
            EventManager.Subscribe<SyncUIVisibilityState>(OnSyncUIVisibilityState);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvToggleUI>(OnToggleUI);
            EventManager.Unsubscribe<SyncUIVisibilityState>(OnSyncUIVisibilityState);
        }

        public void OnAnimationComplete()
        {
            // Hidden is settled only here, so during a transition it still reflects what was last
            // fully shown.
            Hidden = ScheduledHidden;

            EventManager.Broadcast(new EvUIVisilibityStateChanged(groups, Hidden));
        }

        private void OnSyncUIVisibilityState(SyncUIVisibilityState ev)
        {
            if (groups.Contains(ev.visibilityGroup))
            {               
                // The flags are ANDed across every controller in the group. For example, with
                // three members and one still visible, allHidden ends false and allVisible ends
                // false.
                ev.allHidden &= Hidden;
                ev.allVisible &= !Hidden;
                ev.allHiddenOrHiding &= ScheduledHidden;

                if (canvasOrNull != null)
                {
                    ev.layerName = canvasOrNull.sortingLayerName;
                }

                // An option whose animator bool is false is reported as hidden, which mirrors how
                // OnToggleUI writes these bools.
                ev.hideOptionsOrNull = options.Where(o => !animator.GetBool(o.ToString())).ToArray();
            }
        }

        private void OnToggleUI(EvToggleUI ev)
        {
            if (groups.Contains(ev.visibilityGroup))
            {
                // ScheduledHidden equal to visible means the current target is the opposite of the
                // request. A request matching the current target changes nothing here, so a
                // repeated request does not restart the animation.
                if (ScheduledHidden == ev.visible)
                {
                    if (ev.skipAnimation)
                    {
                        ScheduledHidden = !ev.visible;
                        Hidden = !ev.visible;
                        // Jumps directly to the end-state animation instead of transitioning to
                        // it.
                        animator.Play(Hidden ? "Hidden" : "Visible");
                        EventManager.Broadcast(new EvUIVisilibityStateChanged(groups, Hidden));                        
                    }
                    else
                    {
                        ScheduledHidden = !ev.visible;
                    }
                }

                //Needs to happen in any case to made sure next time animation plays correct
                if (ev.visible)
                {
                    foreach (var o in options)
                    {                        
                        // A null hideOptionsOrNull makes every option true. Otherwise each option
                        // in the array is set false and the rest true.
                        animator.SetBool(o.ToString(), ev.hideOptionsOrNull == null || !ev.hideOptionsOrNull.Contains(o));
                    }
                }

                // A null or empty layer name leaves the canvas sorting layer as it is.
                if (canvasOrNull != null && !String.IsNullOrEmpty(ev.sortingLayerName))
                {
                    canvasOrNull.sortingLayerName = ev.sortingLayerName;
                }
            }
        }        
    }
}
