/*
 * Entering its state broadcasts the configured cut scene event and promotes the animator at once,
 * so listener states waiting on the same id can advance.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneEventBroadcaster : CutSceneStateBase
	{
		public CutSceneEvent eventId;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			EventManager.Broadcast(new EvCutSceneEvent(eventId));
			PromoteAnimation(animator);
		}
	}
}
