/*
 * Animator state behaviour that sets one bool parameter once per visit to a state, after playback
 * on the chosen layer passes a normalized-time threshold outside any transition; leaving the state
 * re-arms it.
 */
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class UpdateBoolOnUpdate : StateMachineBehaviour 
    {
        public string fieldName;
        public bool value;
        public int layerIndex;
        [Range(0, 1)]
        public float normalizedTime;

        private bool reported;
    
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (this.layerIndex == layerIndex
                && stateInfo.normalizedTime >= normalizedTime                
                && !animator.IsInTransition(layerIndex)
                && !reported)
            {
                reported = true;

                animator.SetBool(fieldName, value);
            }
        }   
    
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Re-arms the one-shot flag so the next entry into the state can set the bool again.
            reported = false;
        }

    }
}
