/*
 * Spawns particle effect prefabs under chosen container objects through three entry points that
 * fix the prefab index. Non-looping effects are destroyed after their main duration; looping ones
 * are kept in a list and destroyed by CleanUpEffects, which also runs when this component is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    public class ParticleEffectController : MonoBehaviour
    {
        public ParticleSystem[] effectsPrefabs;
        public GameObject[] effectContainer = new GameObject[0];

        private readonly List<ParticleSystem> effects = new List<ParticleSystem>();

        /// <summary>
        /// Plays prefab 0 in the given container; the 2 and 3 variants use prefabs 1 and 2.
        /// </summary>
        public void PlayWindowParticleEffect1(int containerIndex)
        {
            PlayWindowParticleEffect(0, containerIndex);
        }

        public void PlayWindowParticleEffect2(int containerIndex)
        {
            PlayWindowParticleEffect(1, containerIndex);
        }

        public void PlayWindowParticleEffect3(int containerIndex)
        {
            PlayWindowParticleEffect(2, containerIndex);
        }

        private void PlayWindowParticleEffect(int index, int containerIndex)
        {
            // Both indexes are range-checked, so a bad index logs a warning instead of throwing.
            if (0 <= index && index < effectsPrefabs.Length && 0 <= containerIndex && containerIndex < effectContainer.Length)
            {
                PlayEffect(index, containerIndex);
            }
            else
            {
                Debug.LogWarningFormat("Invalid prefab or container indexes for effect {0} {1}", index, containerIndex);
            }
        }

        public void OnDestroy()
        {
            CleanUpEffects();
        }

        private void PlayEffect(int prefabIndex, int containerIndex)
        {
            var parentTransform = effectContainer[containerIndex].transform;

            ParticleSystem effect = Instantiate(effectsPrefabs[prefabIndex], Vector3.zero, Quaternion.identity);
            // With false, the local position stays at zero, so the effect sits at the container's
            // origin.
            effect.transform.SetParent(parentTransform, false);
            effect.Play();

            if (effect)
            {
                var main = effect.main;

                if (!main.loop)
                {
                    // One-shot effects remove themselves after one cycle of the main duration.
                    Destroy(effect.gameObject, effect.main.duration);
                }
                else
                {
                    effects.Add(effect);
                }
            }
            else
            {
                Destroy(effect.gameObject);
            }
        }

        public void CleanUpEffects()
        {
            foreach (var effect in effects)
            {
                Destroy(effect.gameObject);
            }

            // Clearing drops the destroyed references so a later cleanup does not destroy them
            // again.
            effects.Clear();
        }
    }
}
