/*
 * Runs a timed camera move as an executor command. Execute builds a CameraMotion on the main
 * camera, which animates orthographic size and an x/y offset along curves. When the animation
 * finishes, the command flags itself completed and asks the executor to revalidate. Dispose tears
 * down any running animation.
 */
using System;
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts.Gameplay.CameraMotions
{
    [Serializable]
    public class CameraMotionDesc
    {
        /// <summary>
        /// Animation length in milliseconds, passed to the base animation with a start time of 0.
        /// </summary>
        public int durationInMS;
        public AnimationCurve cameraSize;
        public AnimationCurve cameraOffsetX;
        public AnimationCurve cameraOffsetY;
    }

    [Serializable]
    public struct CameraMarkerDesc
    {
        public CameraMarkerID MarkerId;
        /// <summary>
        /// Range limits the Inspector slider to -1..1.
        /// </summary>
        [Range(-1, 1)]
        public float pivot;

        public CameraMarkerDesc(CameraMarkerID id, float pivot)
        {
            MarkerId = id;
            this.pivot = pivot;
        }
    }

    public class CmdPlayCameraMotion : ICommand
    {
        private readonly CameraMotionDesc motionDesc;
        private Utils.Executor.Executor executorOrNull;
        private CameraMotion controllerOrNull;

        public CmdPlayCameraMotion(CameraMotionDesc motionDesc)
        {
            this.motionDesc = motionDesc;
        }

        public void Execute(Utils.Executor.Executor executor)
        {
            executorOrNull = executor;
            controllerOrNull = new CameraMotion(Camera.main, motionDesc, MarkComplete);
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
            if (controllerOrNull != null)
            {
                controllerOrNull.Dispose();
                controllerOrNull = null;
            }
        }

        private void MarkComplete()
        {
            Completed = true;

            // Clearing the reference makes any later completion callback skip revalidation.
            if (executorOrNull != null)
            {
                executorOrNull.ValidateCompletion();
                executorOrNull = null;
            }
        }
    }

    public class CameraMotion : AnimableBase
    {
        private readonly Camera selectedCamera;
        private readonly Vector3 initialPosition;
        private readonly CameraMotionDesc desc;

        public CameraMotion(Camera selectedCamera, CameraMotionDesc desc, UnityEngine.Events.UnityAction onComplete)
            : base(Utils.Timers.TimerType.UnityGraphic, 0, desc.durationInMS, onComplete)
        {
            this.selectedCamera = selectedCamera;
            // Offsets are relative to the main camera's position at construction, so cameraOffsetX
            // evaluating to 2 puts x two units right of where the camera began.
            initialPosition = Camera.main.transform.position;
            this.desc = desc;
        }

        protected override void Animate(float progress)
        {
            // Size is absolute rather than relative, so the curve must hold actual orthographic
            // sizes.
            selectedCamera.orthographicSize = desc.cameraSize.Evaluate(progress);
            selectedCamera.transform.position = new Vector3(
                 initialPosition.x + desc.cameraOffsetX.Evaluate(progress),
                 initialPosition.y + desc.cameraOffsetY.Evaluate(progress),
                 initialPosition.z);
        }

        public static CameraMarkerID FindMarkerForPin(int index)
        {
            // Depends on consecutive enum values: index 0 gives Pin01, and index 2 gives the value
            // two above Pin01.
            return CameraMarkerID.Pin01 + index;
        }
    }
}
