/*
 * A level decoration that destroys itself when level features are deactivated. When told to move,
 * it detaches from its parent and, unless savePosition is set, slides linearly to
 * destinationOnComplete with a scale of one over a duration of 500. Event subscriptions follow
 * enable and disable. The trajectory is disposed when it finishes or when the object is destroyed.
 */
using System;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class FieldFeature : MonoBehaviour
    {
        public bool savePosition;
        public Vector3 destinationOnComplete = Vector3.zero;

        [CanBeNull]
        private TrajectoryBase trajectoryOrNull;

        protected virtual void OnEnable()
        {
            EventManager.Subscribe<EvDeactivateLevelFeatures>(OnDeactivateLevelFeatures);
            EventManager.Subscribe<EvMoveFieldLevelFeature>(OnMoveFieldLevelFeature);
        }

        protected virtual void OnDisable()
        {
            EventManager.Unsubscribe<EvDeactivateLevelFeatures>(OnDeactivateLevelFeatures);
            EventManager.Unsubscribe<EvMoveFieldLevelFeature>(OnMoveFieldLevelFeature);
        }

        private void OnDeactivateLevelFeatures(EvDeactivateLevelFeatures ev)
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            DisposeTrajectory();
        }


        /// <summary>
        /// Nulling the reference turns a second call, such as OnDestroy after the trajectory has
        /// finished, into a no-op.
        /// </summary>
        private void DisposeTrajectory()
        {
            if (trajectoryOrNull != null)
            {
                trajectoryOrNull.Dispose();
                trajectoryOrNull = null;
            }
        }

        private void OnMoveFieldLevelFeature(EvMoveFieldLevelFeature ev)
        {
            // Detaching keeps the world position, so the slide starts from where the feature
            // currently is.
            gameObject.transform.SetParent(null, true);
            if (!savePosition)
            {
                trajectoryOrNull = new LinearTrajectory(
                    TimerType.GameGraphic,
                    transform,
                    destinationOnComplete,
                    Vector3.one,
                    new TrajectoryParameters(500, EasingFunction.Ease.Linear, EasingFunction.Ease.Linear),
                    DisposeTrajectory);
            }
        }
    }
}
