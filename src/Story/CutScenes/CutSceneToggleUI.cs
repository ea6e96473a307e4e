/*
 * On entering its state, adds to the executor, in order, a command setting the UI visibility group
 * shown or hidden and a command that promotes the animator.
 */
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneToggleUI : CutSceneStateBase
	{
		public UIVisibilityGroup id;

		public bool visible;

		private readonly Executor executor = new Executor("CutSceneToggleUI");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdToggleUI(id, visible, false));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
