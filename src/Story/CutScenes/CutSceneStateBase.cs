/*
 * Base for cut scene states. PromoteAnimation advances the animator by incrementing the
 * promotionIdx integer parameter and firing trigger, skipping either one whose name is empty.
 */
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneStateBase : StateMachineBehaviour
	{
		public string promotionIdx;

		public string trigger;

		private bool promoted;

		protected void PromoteAnimation(Animator animator)
		{
			if (!promoted)
			{
				if (!string.IsNullOrEmpty(promotionIdx))
				{
					int promotionIndex = animator.GetInteger(promotionIdx);
					animator.SetInteger(promotionIdx, promotionIndex + 1);
				}
				if (!string.IsNullOrEmpty(trigger))
				{
					animator.SetTrigger(trigger);
				}
				// Nothing here resets promoted, so later calls on the same instance do nothing.
				promoted = true;
			}
		}
	}
}
