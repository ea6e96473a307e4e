/*
 * Holds its animator state until an EvCutSceneEvent with the configured id arrives, then promotes
 * that animator. The subscription lasts from state enter to state exit.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneEventListener : CutSceneStateBase
	{
		public CutSceneEvent eventId;

		/// <summary>
		/// Stored on enter because the event callback receives no animator.
		/// </summary>
		private Animator animator;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			this.animator = animator;
			EventManager.Subscribe<EvCutSceneEvent>(OnCutSceneEvent);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			EventManager.Unsubscribe<EvCutSceneEvent>(OnCutSceneEvent);
		}

		private void OnCutSceneEvent(EvCutSceneEvent ev)
		{
			if (ev.eventId == eventId)
			{
				PromoteAnimation(animator);
			}
		}
	}
}
