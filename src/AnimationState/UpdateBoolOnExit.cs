using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class UpdateBoolOnExit : StateMachineBehaviour
    {
        public string fieldName;
        public bool value;

        // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool(fieldName, value);
        }
    }
}
