/*
 * On entering its state, adds to the executor, in order, a command showing the dialog described by
 * cfg and a command promoting the animator.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneDialog : CutSceneStateBase
	{
		[NotNull]
		public DialogConfig cfg;

		private readonly Executor executor = new Executor("CutSceneDialog");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdShowDialog(cfg));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
