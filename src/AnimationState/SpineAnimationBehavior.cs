/*
 * Drives a Spine skeleton from Unity Animator states. On entry it clears the skeleton's tracks and
 * starts animationClip on track layer, either at once or after delay; with no clip it hides the
 * mesh instead. Each update derives progress from the Spine track entry and sets triggerOnComplete
 * once that progress reaches exitTime. A Start handler, added on entry and removed on exit,
 * applies timeScale to starting track entries. On exit it can report completion to IAnimated, and
 * it shows the mesh again if it was hidden.
 */
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.AnimationState
{
    public class SpineAnimationBehavior : StateMachineBehaviour
    {
        public string animationClip;
        public int layer;

        private float normalizedTime;
        public bool loop;
        public float timeScale = 1f;
        public float delay;
        public bool reportAnimationCompleteOnExit;
        public string triggerOnComplete;
        public float exitTime = 1f;
        /// <summary>
        /// Looked up among the animator's children on the first entry and reused afterwards.
        /// </summary>
        private IAnimationStateComponent spineAnimationState;
        private TrackEntry trackEntry;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (spineAnimationState == null)
            {
                spineAnimationState = animator.GetComponentInChildren<IAnimationStateComponent>();
            }
            // Must be paired with the removal in OnStateExit, otherwise each entry adds another
            // copy of the handler.
            spineAnimationState.AnimationState.Start += OnStart;

            if (!string.IsNullOrEmpty(animationClip))
            {
                EventManager.Broadcast(new EvHeroAnimationScheduled(animationClip));
                // Clearing all tracks stops whatever the previous state was playing before the new
                // clip starts.
                spineAnimationState.AnimationState.ClearTracks();
                if (delay > 0)
                {
                    // Queues the clip on the now-empty track to begin after delay seconds instead
                    // of starting it immediately.
                    trackEntry = spineAnimationState.AnimationState.AddAnimation(layer, animationClip, loop, delay);
                }
                else
                {
                    trackEntry = spineAnimationState.AnimationState.SetAnimation(layer, animationClip, loop);
                }
            }
            else
            {
                ToggleRenderer(animator, false);
                trackEntry = null;
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (trackEntry != null)
            {
                // Progress is AnimationTime / AnimationEnd, so 0.9 s into a 1.8 s clip gives 0.5.
                // A clip of zero length counts as finished (1).
                normalizedTime = trackEntry.AnimationEnd > float.Epsilon
                    ? trackEntry.AnimationTime / trackEntry.AnimationEnd
                    : 1;

                // Looping clips never set the trigger here. A non-looping clip sets it on every
                // update past exitTime until the state changes.
                if (!loop && normalizedTime >= exitTime && !string.IsNullOrEmpty(triggerOnComplete))
                {
                    animator.SetTrigger(triggerOnComplete);
                }
            } else if (!string.IsNullOrEmpty(triggerOnComplete))
            {
                // With no clip playing, the trigger is set on the first update, so the state
                // passes straight through.
                animator.SetTrigger(triggerOnComplete);
            }
        }

        private bool completeReported;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (spineAnimationState != null)
            {
                // ReSharper disable once DelegateSubtraction
                spineAnimationState.AnimationState.Start -= OnStart;
            }

            if (reportAnimationCompleteOnExit)
            {
                var animated = animator.gameObject.GetComponent<IAnimated>();
                if (animated != null)
                {
                    animated.OnAnimationComplete();
                }
            }

            if (string.IsNullOrEmpty(animationClip))
            {
                ToggleRenderer(animator, true);
            }
        }
    
        /// <summary>
        /// Fires for any track entry that starts on this AnimationState while subscribed, not only
        /// the one this behaviour started.
        /// </summary>
        private void OnStart(TrackEntry trackEntry)
        {
            trackEntry.TimeScale = timeScale;
            normalizedTime = 0f;
        }

        /// <summary>
        /// Toggles only the first MeshRenderer found among the children, and does nothing if there
        /// is none.
        /// </summary>
        private static void ToggleRenderer(Animator animator, bool enabled)
        {
            var meshRenderer = animator.GetComponentInChildren<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.enabled = enabled;
            }
        }
    }
}
