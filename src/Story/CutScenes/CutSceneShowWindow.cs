/*
 * On entering its state, adds to the executor, in order, a command showing the configured window
 * and a command that promotes the animator.
 */
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneShowWindow : CutSceneStateBase
	{
		public WindowID windowId = WindowID.TapToContinue;

		private readonly Executor executor = new Executor("CutSceneShowWindow");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdShowWindow(windowId, true));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
