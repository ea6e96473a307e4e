/*
 * On entering its state, adds to the executor, in order, a pause of pauseInMS milliseconds and a
 * command that promotes the animator.
 */
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutScenePause : CutSceneStateBase
	{
		public int pauseInMS;

		private readonly Executor executor = new Executor("CutScenePause");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdPause(pauseInMS));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
