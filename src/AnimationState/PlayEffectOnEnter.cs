/*
 * Spawns a particle effect under the animator's transform on state entry. Non-looping effects get
 * a timed Destroy and are forgotten at once, while looping ones stay in instance until the state
 * exits.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class PlayEffectOnEnter : StateMachineBehaviour
    {
        [NotNull]
        public ParticleSystem prefab;

        private ParticleSystem instance;
        /// <summary>
        /// Lifetime in seconds for a non-looping effect; zero or negative falls back to the
        /// particle system's own duration.
        /// </summary>
        public float customDuration = -1;

        /// <inheritdoc />
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            instance = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the local zero position and rotation, so the effect sits at the
            // animator's origin.
            instance.transform.SetParent(animator.transform, false);
            instance.Play();
            
            var main = instance.main;
            if (!main.loop)
            {
                Destroy(instance.gameObject, customDuration > 0 ? customDuration : instance.main.duration);
                instance = null;
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Only a looping effect is still held here; non-looping ones were released on entry.
            if (instance != null && instance.main.loop)
            {
                Destroy(instance.gameObject);
                instance = null;
            }
        }
    }
}
