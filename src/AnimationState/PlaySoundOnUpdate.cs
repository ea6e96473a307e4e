/*
 * Plays a sound once per state visit when the state's normalized time on the configured layer
 * reaches normalizedTime.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class PlaySoundOnUpdate : StateMachineBehaviour
    {
        public Sound id;
        public int layerIndex;
        [Header("Normalized animation time at which sound should be played")]
        public float normalizedTime;

        /// <summary>
        /// Reset on every entry so the sound fires once per visit, not once per behaviour lifetime.
        /// </summary>
        private bool played;

        /// <inheritdoc />
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            played = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // The field this.layerIndex is compared with the callback's layer. With normalizedTime
            // 0.5 the sound fires halfway through the first play, and 1.5 would wait until midway
            // through a second loop.
            if (!played && this.layerIndex == layerIndex && animatorStateInfo.normalizedTime >= normalizedTime)
            {
                played = true;
                EventManager.Broadcast(new EvPlaySound(id));
            }
        }
    }
}
