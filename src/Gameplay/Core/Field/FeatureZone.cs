/*
 * While enabled, answers SyncFeatureZoneTransform queries by writing this object's transform into
 * the request; otherwise the request's field is left as it was, null by default.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class SyncFeatureZoneTransform
    {
        public Transform transformOrNull;
    }

    public class FeatureZone : MonoBehaviour
    {
        void OnEnable()
        {
            EventManager.Subscribe<SyncFeatureZoneTransform>(OnSyncFeatureZoneTransform);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<SyncFeatureZoneTransform>(OnSyncFeatureZoneTransform);
        }

        void OnSyncFeatureZoneTransform(SyncFeatureZoneTransform ev)
        {
            ev.transformOrNull = transform;
        }
    }
}
