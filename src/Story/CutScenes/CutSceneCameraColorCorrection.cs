/*
 * While its animator state is active, turns on the main camera's ColorCorrectionCurves with the
 * configured channel curves. It fades saturation from 1 to 0 over durationInSeconds and disables
 * the effect again on state exit or destruction.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneCameraColorCorrection : CutSceneStateBase
	{
		public AnimationCurve red;
		public AnimationCurve green;
		public AnimationCurve blue;
		public float durationInSeconds;

		private ColorCorrectionCurves effectOrNull;
		private float elapsedTime;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			elapsedTime = 0f;
			// If the camera has no such component, every later step is skipped.
			effectOrNull = Camera.main.gameObject.GetComponent<ColorCorrectionCurves>();
			if (effectOrNull)
			{
				effectOrNull.enabled = true;
				effectOrNull.redChannel = red;
				effectOrNull.greenChannel = green;
				effectOrNull.blueChannel = blue;
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			if (effectOrNull && elapsedTime < durationInSeconds)
			{
				elapsedTime += Time.deltaTime;
				// With durationInSeconds 2, after 0.5 s saturation is 0.75; Max keeps it from
				// going negative when the last frame overshoots.
				effectOrNull.saturation = Mathf.Max(0f, 1f - elapsedTime / durationInSeconds);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			DisposeEffect();
		}

		private void OnDestroy()
		{
			DisposeEffect();
		}

		private void DisposeEffect()
		{
			if (effectOrNull != null)
			{
				effectOrNull.enabled = false;
				effectOrNull = null;
			}
		}
	}
}
