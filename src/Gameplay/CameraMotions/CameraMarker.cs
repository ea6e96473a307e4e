/*
 * Lets code find a scene object by marker id: a query object is broadcast synchronously, and each
 * CameraMarker whose id matches writes its own GameObject into it. With several matching markers
 * the last responder wins; with none, marker stays null.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.CameraMotions
{
    public class SyncCameraMarker
    {
        public readonly CameraMarkerID type;
        public GameObject marker;

        public SyncCameraMarker(CameraMarkerID type)
        {
            this.type = type;
        }
    }

    public class CameraMarker : MonoBehaviour
    {
        public CameraMarkerID markerId;

        private void Awake()
        {
            EventManager.Subscribe<SyncCameraMarker>(OnSyncCameraMarker);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe<SyncCameraMarker>(OnSyncCameraMarker);
        }

        private void OnSyncCameraMarker(SyncCameraMarker ev)
        {
            if (ev.type == markerId)
            {
                ev.marker = gameObject;
            }
        }

        private void OnDrawGizmos()
        {
            // Draws an editor icon at the marker's position in the Scene view.
            Gizmos.DrawIcon(transform.position, "camera.png", true);
        }
    }
}
