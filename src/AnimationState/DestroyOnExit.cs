/*
 * Destroys the animated GameObject as soon as the Animator leaves the state this behaviour is
 * attached to.
 */
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class DestroyOnExit : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Destroy(animator.gameObject);
        }
    }
}
