/*
 * Broadcasts EvTopLocationHUDEnabled, an event without payload, every time the attached animator
 * state is entered.
 */
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class SendTopLocationHUDEnabledOnEnter : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            EventManager.Broadcast<EvTopLocationHUDEnabled>();
        }
    }
}
