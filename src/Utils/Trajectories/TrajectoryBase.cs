/*
 * Base for timed transform animations. It captures the transform's position and scale at
 * construction, eases progress separately for position and scale through EasingFunction, and snaps
 * to the end values on completion. Subclasses implement Animate and feed its progress through
 * GetPositionProgress and GetScaleProgress.
 */
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Trajectories
{
    /// <summary>
    /// Serializable so it can be set in the Inspector; scale easing defaults to linear.
    /// </summary>
    [System.Serializable]
    public struct TrajectoryParameters
    {
        public TrajectoryParameters(int duration, EasingFunction.Ease positionEase, EasingFunction.Ease scaleEase = EasingFunction.Ease.Linear)
        {
            this.duration = duration;
            this.positionEase = positionEase;
            this.scaleEase = scaleEase;
        }

        public int duration;
        public EasingFunction.Ease positionEase;
        public EasingFunction.Ease scaleEase;
    }

    public abstract class TrajectoryBase : AnimableBase
    {
        protected TrajectoryBase(TimerType timerType, Transform transform, Vector3 destination, Vector3 targetScale,
            TrajectoryParameters trajectoryParameters,
            int startDelay, UnityAction onComplete)
            : base(timerType, startDelay, trajectoryParameters.duration, onComplete)
        {
            this.transform = transform;
            // Start values are read here, so moving the transform before the animation begins does
            // not change where it starts from.
            Start = transform.localPosition;
            Destination = destination;
            
            StartScale = transform.localScale;
            TargetScale = targetScale;

            // Snaps to the exact end values on completion, whatever the last eased progress was.
            this.onComplete += OnComplete;
            this.positionEase = trajectoryParameters.positionEase;
            this.scaleEase = trajectoryParameters.scaleEase;
        }

        protected readonly Transform transform;
        private readonly EasingFunction.Ease positionEase;
        private readonly EasingFunction.Ease scaleEase;

        public Vector3 Start { get; private set; }
        public Vector3 Destination { get; private set; }
        public Vector3 StartScale { get; private set; }
        public Vector3 TargetScale { get; private set; }

        public override void Dispose()
        {
            // Unhooks the snap before the base disposes.
            onComplete -= OnComplete;
            
            base.Dispose();
        }

        protected float GetPositionProgress(float progress)
        {
            // Eases progress over the range 0 to 1, giving the factor used for Lerp or the Bezier.
            return EasingFunction.GetEasingFunction(positionEase).Invoke(0, 1, progress);
        }

        protected float GetScaleProgress(float progress)
        {
            return EasingFunction.GetEasingFunction(scaleEase).Invoke(0, 1, progress);
        }
        
        private void OnComplete()
        {
            transform.localPosition = Destination;
            transform.localScale = TargetScale;
        }
    }
}
