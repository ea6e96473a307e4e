/*
 * Sets the Animator bool parameter named BoolName to Value each time the attached state is exited.
 */
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class OnExitSetBool : StateMachineBehaviour
    {
        public string BoolName;
        public bool Value;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool(BoolName, Value);
        }
    }
}
