/*
 * On entering its state, adds three commands to the executor in order. They wait for
 * initialization, then wait for the conditions to satisfy the expression, then promote the
 * animator.
 */
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneWaitCondition : CutSceneStateBase
	{
		public ConditionDesc[] conditions;
		public string expression = "A";

		private readonly Executor executor = new Executor("CutSceneWaitCondition");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdWaitInitialization());
			executor.AddCommand(new CmdWaitCondition(expression, conditions));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
