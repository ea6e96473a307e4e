/*
 * Abstract camera-move command: a subclass supplies the target and offset, and Execute turns them
 * into an EvMoveCameraToGameObject broadcast. That broadcast's callback is this command's
 * OnComplete, so the command finishes only when the motion's callback runs. With no target it logs
 * a warning and completes at once.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;
using static Assets.Scripts.Utils.EasingFunction;

namespace Assets.Scripts.Gameplay.CameraMotions.Commands
{
    public abstract class CmdMoveCameraBase : ICommand
    {
        readonly int levelIndex;
        readonly float unitPerSecondSpeed;
        readonly Ease easingType;
        Executor executor;

        protected abstract float Offset { get; }
        protected abstract GameObject FindTarget();

        protected CmdMoveCameraBase(float unitPerSecondSpeed, Ease easingType)
        {
            this.unitPerSecondSpeed = unitPerSecondSpeed;
            this.easingType = easingType;
        }

        public void Execute(Executor executor)
        {
            this.executor = executor;

            var target = FindTarget();
            // Unity's object test also treats a destroyed target as missing.
            if (target)
            {
                EventManager.Broadcast(new EvMoveCameraToGameObject(target.gameObject, Offset, unitPerSecondSpeed, easingType, OnComplete));
            }
            else
            {
                Debug.LogWarningFormat("Target not found");
                OnComplete();
            }
        }

        void OnComplete()
        {
            // Completed is set before ValidateCompletion so the executor sees this command as
            // finished.
            Completed = true;

            if (executor != null)
                executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
