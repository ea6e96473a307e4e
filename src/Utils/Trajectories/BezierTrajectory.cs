/*
 * Moves a transform along a quadratic Bezier curve from its start to the destination, bent toward
 * the mid control point, and scales it as the base trajectory does.
 */
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Trajectories
{
    public class BezierTrajectory : TrajectoryBase
    {
        private readonly Vector3 mid;

        public BezierTrajectory(TimerType timerType, Transform transform,
            Vector3 mid, Vector3 destination, Vector3 targetScale, TrajectoryParameters trajectoryParameters,
            int startDelay = 0, UnityAction onComplete = null)
            : base(timerType, transform, destination, targetScale, trajectoryParameters, startDelay, onComplete)
        {
            this.mid = mid;
        }

        /// <summary>
        /// At t 0 this gives start and at t 1 end; at t 0.5 it gives 0.25 start + 0.5 control +
        /// 0.25 end, so the curve passes near the control point but not through it.
        /// </summary>
        private static Vector3 Bezier2(Vector3 start, Vector3 control, Vector3 end, float t)
        {
            return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * control + t * t * end;
        }

        protected override void Animate(float progress)
        {
            transform.localPosition = Bezier2(Start, mid, Destination, GetPositionProgress(progress));
            transform.localScale = Vector3.Lerp(StartScale, TargetScale, GetScaleProgress(progress));
        }
    }
}
