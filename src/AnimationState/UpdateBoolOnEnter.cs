using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class UpdateBoolOnEnter : StateMachineBehaviour
    {
        public string fieldName;
        public bool value;

        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool(fieldName, value);
        }
    }
}
