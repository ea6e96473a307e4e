/*
 * Plays one particle effect under a parent at a local offset and checks it on every broadcast
 * update. Once the effect is no longer alive, the component removes itself and invokes the
 * completion callback; removing the component also destroys the effect object.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    public class ParticleEffectPlayer : MonoBehaviour
    {                                                     
        private ParticleSystem currentEffectOrNull;
        private System.Action onCompleted;

        private void OnEnable()
        {
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        public void Init(ParticleSystem prefab, Transform parent, Vector3 offset, System.Action onCompleted = null)
        {
            // A second Init does not replace the running effect; it only invokes its own callback
            // at once.
            if (currentEffectOrNull)
            {
                Debug.LogWarning("Player effect has beed already initialized");

                onCompleted?.Invoke();

                return;
            }

            currentEffectOrNull = Instantiate(prefab, parent);
            currentEffectOrNull.transform.localPosition = offset;

            currentEffectOrNull.Play();

            this.onCompleted = onCompleted;
        }

        private void OnUpdate(EvUpdate ev)
        {           
            if (currentEffectOrNull && !currentEffectOrNull.IsAlive())
            {
                // Destroy is deferred to the end of the frame, so the callback still runs;
                // OnDestroy then removes the effect object.
                Destroy(this);

                onCompleted?.Invoke();
            }
        }

        private void OnDestroy()
        {
            DestroyEffect();
        }

        private void DestroyEffect()
        {
            if (currentEffectOrNull)
            {
                Destroy(currentEffectOrNull.gameObject);
                currentEffectOrNull = null;
            }
        }
    }
}
