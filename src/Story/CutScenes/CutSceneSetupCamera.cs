/*
 * Places the main camera at a marker looked up by id, shifted horizontally by the pivot, and sets
 * its orthographic size. It then promotes the animator immediately.
 */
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
			GameObject marker = EventManager.SyncBroadcast(new SyncCameraMarker(cameraSettings.MarkerId)).marker;
			float halfWidth = initialCameraSize * Camera.main.aspect;
			// Without a marker, the position starts at the origin.
			Vector3 position = marker != null ? marker.transform.position : Vector3.zero;
			// halfWidth is the orthographic half-height times the aspect: size 5.12 with aspect
			// 1.5 gives 7.68, so a pivot of 0.5 shifts x by 3.84.
			position.x += halfWidth * cameraSettings.pivot;
			position.y = (overrideCameraY ? cameraY : Camera.main.transform.position.y);
			position.z = Camera.main.transform.position.z;
			Camera.main.transform.position = position;
			Camera.main.orthographicSize = initialCameraSize;
			PromoteAnimation(animator);
		}
	}
}
