/*
 * Moves a transform in a straight line to the destination with eased progress, scales it
 * alongside, and starts with no delay.
 */
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Trajectories
{
    public class LinearTrajectory : TrajectoryBase
    {
        public LinearTrajectory(TimerType timerType, Transform transform,
            Vector3 destination, Vector3 targetScale, TrajectoryParameters trajectoryParameters,
            UnityAction onComplete)
            : base(timerType, transform, destination, targetScale, trajectoryParameters, 0, onComplete)
        {
        }

        protected override void Animate(float progress)
        {
            transform.localPosition = Vector3.Lerp(Start, Destination, GetPositionProgress(progress));
            transform.localScale = Vector3.Lerp(StartScale, TargetScale, GetScaleProgress(progress));
        }
    }
}
