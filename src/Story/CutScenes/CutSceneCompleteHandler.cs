/*
 * Broadcasts EvCutSceneComplete once per visit when its animator state finishes and is not
 * transitioning. Leaving the state clears the flag so a later visit can report again.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneCompleteHandler : StateMachineBehaviour
	{
		private bool reported;

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			if (animatorStateInfo.normalizedTime >= 1f && !animator.IsInTransition(layerIndex) && !reported)
			{
				reported = true;
				EventManager.Broadcast(default(EvCutSceneComplete));
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			reported = false;
		}
	}
}
