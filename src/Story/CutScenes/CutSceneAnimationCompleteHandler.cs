/*
 * Advances the cut scene once its animator state plays through. This happens at the first update
 * with normalized time of at least 1 and no transition, or on exit if that never happened.
 */
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneAnimationCompleteHandler : CutSceneStateBase
	{
		public int layerIdx;

		private bool reported;

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.normalizedTime >= 1f && !animator.IsInTransition(layerIndex) && !reported)
			{
				reported = true;
				PromoteAnimation(animator);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (!reported)
			{
				PromoteAnimation(animator);
			}
			reported = false;
		}
	}
}
