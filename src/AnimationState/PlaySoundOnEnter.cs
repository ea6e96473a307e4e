/*
 * Broadcasts an EvPlaySound for the configured sound each time the attached animator state is
 * entered.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class PlaySoundOnEnter : StateMachineBehaviour
    {
        public Sound id;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            EventManager.Broadcast(new EvPlaySound(id));
        }
    }
}
