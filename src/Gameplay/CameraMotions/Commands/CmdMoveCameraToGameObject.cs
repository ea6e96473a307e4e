/*
 * Command that runs one camera motion through CameraMotionController.PlayMotion and reports
 * completion to the executor that ran it when the motion's callback fires.
 */
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using static Assets.Scripts.Utils.EasingFunction;

namespace Assets.Scripts.Gameplay.CameraMotions.Commands
{
    class CmdMoveCameraToGameObject : ICommand
    {
        readonly Ease easingType;
        readonly CameraMotionController cameraMotion;
        readonly GameObject target;
        readonly float unitPerSecondSpeed;
        readonly float offset;

        /// <summary>
        /// Stored in Execute so OnComplete can call back into the same executor.
        /// </summary>
        Executor executor;

        public CmdMoveCameraToGameObject(CameraMotionController cameraMotion, GameObject target, float offset, float unitPerSecondSpeed, Ease easingType)
        {
            this.cameraMotion = cameraMotion;
            this.target = target;
            this.unitPerSecondSpeed = unitPerSecondSpeed;
            this.easingType = easingType;
            this.offset = offset;
        }

        public void Execute(Executor executor)
        {
            this.executor = executor;
            // OnComplete is never null here, so the coroutine always sends its final scroll sync
            // before calling it.
            this.cameraMotion.PlayMotion(target, offset, unitPerSecondSpeed, easingType, OnComplete);
        }

        void OnComplete()
        {
            Completed = true;

            if(executor != null)
                executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose() {}
    }
}
