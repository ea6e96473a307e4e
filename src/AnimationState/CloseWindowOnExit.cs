/*
 * On leaving the state, closes the Window on the animated object if it has one, then destroys the
 * object in either case.
 */
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class CloseWindowOnExit : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Window window = animator.GetComponent<Window>();
            if (window)
            {
                window.Close();
            }
            Destroy(animator.gameObject);
        }
    }
}
