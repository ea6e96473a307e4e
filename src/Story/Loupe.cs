/*
 * While enabled, it turns on a LoupeMagifierGlassVolume on the main camera, if there is one, and
 * copies this object's radius, distortion and form into it. It also answers SyncLoupePosition with
 * its own position and follows EvToggleGameTimer to switch the effect on or off. Disabling turns
 * the effect off and drops the reference.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class SyncLoupePosition
    {
        public Vector3 position;
    }

    public class Loupe : MonoBehaviour
    {
        /// <summary>
        /// Null when the main camera has no glass component, or while this object is disabled;
        /// every use checks for null.
        /// </summary>
        LoupeMagifierGlassVolume glassOrNull = null;

        [Range(0.1f, 2f)]
        public float radius = 1.0f;   
        [Range(1f, 3f)]
        public float distortion = 2.0f;
        [Range(0.05f, 0.3f)]
        public float form = 0.2f;

        public void OnEnable()
        {
            EventManager.Subscribe<SyncLoupePosition>(OnSyncLoupePosition);
            EventManager.Subscribe<EvToggleGameTimer>(OnToggleGameTimer);

            // Looked up and filled on each enable, so inspector changes made while enabled reach
            // the effect only after re-enabling.
            glassOrNull = Camera.main.gameObject.GetComponent<LoupeMagifierGlassVolume>();
            if(glassOrNull != null)
            {
                glassOrNull.enabled = true;
                glassOrNull.distortion = distortion;
                glassOrNull.radius = radius;
                glassOrNull.form = form;
            }
        }

        public void OnDisable()
        {
            EventManager.Unsubscribe<SyncLoupePosition>(OnSyncLoupePosition);
            EventManager.Unsubscribe<EvToggleGameTimer>(OnToggleGameTimer);

            if(glassOrNull != null)
            {
                glassOrNull.enabled = false;
            }

            glassOrNull = null;
        }

        void OnToggleGameTimer(EvToggleGameTimer ev)
        {
            if (glassOrNull != null)
            {
                glassOrNull.enabled = ev.enabled;
            }
        }

        void OnSyncLoupePosition(SyncLoupePosition ev)
        {
            // SyncLoupePosition is a class, so the broadcaster sees this position after the call.
            ev.position = transform.position;
        }
    }
}
