/*
 * On leaving an animator state, fires the named trigger when triggered is set and otherwise clears
 * it, so no stale trigger outlives the state.
 */
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class UpdateTriggerOnExit : StateMachineBehaviour
    {
        public string TriggerName;
        public bool triggered;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (triggered)
            {
                animator.SetTrigger(TriggerName);
            }
            else
            {
                animator.ResetTrigger(TriggerName);
            }
        }
    }
}
