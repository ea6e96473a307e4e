/*
 * On entering its state, adds to the executor, in order, the configured camera motion command and
 * a command that promotes the animator.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story.CutScenes
{
	public class CutSceneMoveCamera : CutSceneStateBase
	{
		public CameraMotionDesc cameraMotionDesc;

		private readonly Executor executor = new Executor("CutSceneMoveCamera");

		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			executor.AddCommand(new CmdPlayCameraMotion(cameraMotionDesc));
			executor.AddCommand(new CmdInvokeUnityAction<Animator>(PromoteAnimation, animator));
		}

		private void OnDestroy()
		{
			executor.Dispose();
		}
	}
}
