using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneSetupCamera : CutSceneStateBase
	{
		public CameraMarkerDesc cameraSettings;
		public bool overrideCameraY;
		public float cameraY;
		public float initialCameraSize = 5.12f;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			GameObject gameObject = EventManager.SyncBroadcast(new SyncCameraMarker(cameraSettings.MarkerId)).marker;
			float num = initialCameraSize * Camera.main.aspect;
			Vector3 vector = ((!(gameObject != null)) ? Vector3.zero : gameObject.transform.position);
			vector.x += num * cameraSettings.pivot;
			vector.y = (overrideCameraY ? cameraY : Camera.main.transform.position.y);
			vector.z = Camera.main.transform.position.z;
			Camera.main.transform.position = vector;
			Camera.main.orthographicSize = initialCameraSize;
			PromoteAnimation(animator);
		}
	}
}
