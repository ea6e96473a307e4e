/*
 * Tells the animated object's IAnimated component once per state visit that the state has
 * finished, and optionally destroys the object afterwards.
 */
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class AnimationCompleteHandler : StateMachineBehaviour
    {
        public int layerIdx;
        public bool destroyOnComplete;

        /// <summary>
        /// Set once completion is reported and cleared on exit, so each visit reports exactly once.
        /// </summary>
        private bool reported;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // normalizedTime of 1 or more means one full play has run, and the report is held back
            // while the layer is still blending.
            if (!reported && stateInfo.normalizedTime >= 1 && !animator.IsInTransition(layerIndex))
            {
                ReportAnimationComplete(animator);
            }
        }

        /// <summary>
        /// Covers states left before reaching the end, then resets the flag for the next entry.
        /// </summary>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!reported)
            {
                ReportAnimationComplete(animator);
            }

            reported = false;
        }

        private void ReportAnimationComplete(Animator animator)
        {
            animator.gameObject.GetComponent<IAnimated>().OnAnimationComplete();
            if (destroyOnComplete)
            {
                Destroy(animator.gameObject);
            }
            reported = true;
        }
    }
}
