/*
 * Fits a level's visible content into the viewport RectTransform by computing a target position
 * and scale for the level's transform. On field activation it caches the level and applies the fit
 * at once. Without a FieldBounds child it gathers IVisibleBound children and refits as tiles
 * change: a match refits after a timer delay, and added pairs refit right away. Each refit
 * disposes any running trajectory before starting a new one. Completing the level, deactivating
 * the field or destroying the component clears the cached level, bounds, timer and tile
 * subscriptions.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using static Assets.Scripts.Utils.EasingFunction;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

#region

using System.Collections.Generic;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;

#endregion

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class FieldScaler: MonoBehaviour
    {
        /// <summary>
        /// Threshold on the squared extents below which the accumulated bounds count as still
        /// empty.
        /// </summary>
        private const float EPS = 0.00001f;
        public float scaleMin = 0.9f;
        public float scaleMax = 1.5f;
        [NotNull]
        public RectTransform viewPort;
        /// <summary>
        /// Minimum distance between target and current local position that starts an animation;
        /// compared squared in Scale.
        /// </summary>
        public float positionTrashhold = 0.2f;
        /// <summary>
        /// Minimum change of the scale vector that starts an animation; also compared squared.
        /// </summary>
        public float scaleTrashhold = 0.003f;
        public int scaleDelayInMS = 3000;
        [CanBeNull]
        private Level levelOrNull;

        /// <summary>
        /// When present, supplies fixed bounds and turns off anchor handling and tile tracking.
        /// </summary>
        private FieldBounds fieldBounds;
        /// <summary>
        /// Used only without FieldBounds; tiles from EvPairsAdded are appended to it.
        /// </summary>
        private List<IVisibleBound> boundsList;
        /// <summary>
        /// Passed to each LinearTrajectory created in Scale.
        /// </summary>
        public TrajectoryParameters trajectoryParameters = new TrajectoryParameters(2000, Ease.EaseInOutQuint, Ease.EaseInOutQuint);
        [CanBeNull]
        private TrajectoryBase trajectoryOrNull;
        /// <summary>
        /// Pending delayed refit; disposed and replaced on every new match.
        /// </summary>
        private Timer scaleTimerOrNull;
        #region MonoBehaviour lifecycle

        private void OnEnable()
        {
            EventManager.Subscribe<EvFieldActivationStarted>(OnFieldActivationStart);
            EventManager.Subscribe<EvDeactivateField>(OnDeactivateField);
            EventManager.Subscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvFieldActivationStarted>(OnFieldActivationStart);
            EventManager.Unsubscribe<EvDeactivateField>(OnDeactivateField);
            EventManager.Unsubscribe<EvCompleteLevel>(OnCompleteLevel);
            // Stops animation only; the full cleanup happens in Reset.
            SafeDestroyTrajectory();
        }

        private void OnDestroy()
        {
            Reset();
        }
        #endregion

        private void OnCompleteLevel(EvCompleteLevel ev)
        {
            Reset();
        }
        private void OnDeactivateField(EvDeactivateField ev)
        {
            Reset();
        }

        /// <summary>
        /// After this, Scale returns early because no level is cached.
        /// </summary>
        private void Reset()
        {
            ResetTimer();
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Unsubscribe<EvPairsAdded>(OnTilesAdded);
            fieldBounds = null;
            boundsList = null;
            levelOrNull = null;
            SafeDestroyTrajectory();
        }

        private void ResetTimer()
        {
            if (scaleTimerOrNull != null)
            {
                scaleTimerOrNull.Dispose();
                scaleTimerOrNull = null;
            }
        }

        private void ScheduleScale()
        {
            ResetTimer();
            // Runs Scale once scaleDelayInMS has passed on the GameGraphic timer.
            scaleTimerOrNull = new Timer(TimerType.GameGraphic, scaleDelayInMS, Scale, null);
        }

        private void OnFieldActivationStart(EvFieldActivationStarted ev)
        {
            levelOrNull = ev.field.Level;
            if (levelOrNull != null)
            {
                fieldBounds = levelOrNull.GetComponentInChildren<FieldBounds>();
                // Only dynamic content needs tile tracking, so the events are subscribed only when
                // no FieldBounds exists.
                if (!fieldBounds)
                {
                    boundsList = levelOrNull.GetComponentsInChildren<IVisibleBound>().ToList();
                    EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
                    EventManager.Subscribe<EvPairsAdded>(OnTilesAdded);
                }

                // The first fit is applied instantly, without a trajectory.
                Tuple2<Vector3, Vector3> desiredTransform = ComputeDesiredTransform();
                if (desiredTransform != null)
                {
                    levelOrNull.transform.localPosition = desiredTransform.Item1;
                    levelOrNull.transform.localScale = desiredTransform.Item2;
                }
            }
        }

        void OnTilesMatched(EvTilesMatched ev)
        {
            ScheduleScale();
        }

        void OnTilesAdded(EvPairsAdded ev)
        {
            // Both tiles of each pair join the bounds list, so later fits include them; the refit
            // here is immediate, not delayed.
            foreach (Tuple2<Tile, Tile> pair in ev.pairs)
            {
                boundsList.Add(pair.Item1);
                boundsList.Add(pair.Item2);
            }

            Scale();
        }

        Bounds GetLevelBounds()
        {
            if (fieldBounds)
            {
                return fieldBounds.Bounds();
            }

            // A default Bounds sits at the origin with zero size, so the first visible bound
            // replaces it rather than being encapsulated, which would pull the origin in. If
            // nothing is visible, zero-size bounds are returned.
            Bounds bounds = new Bounds();
            foreach (IVisibleBound visibleBounds in boundsList)
            {
                if (visibleBounds.Visible())
                {
                    if (bounds.extents.sqrMagnitude < EPS)
                    {
                        bounds = visibleBounds.Bounds();
                        continue;
                    }

                    bounds.Encapsulate(visibleBounds.Bounds());
                }
            }

            return bounds;
        }

        /// <summary>
        /// Averages the centres of visible anchor bounds, offsets them by the given centre and
        /// turns the result into a direction. Returns None with FieldBounds or when there are no
        /// anchors.
        /// </summary>
        Direction GetAnchorDirection(Vector3 center)
        {
            if (fieldBounds)
            {
                return Direction.None;
            }

            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach (IVisibleBound bound in boundsList)
            {
                if (bound.Visible() && bound.IsAnchor())
                {
                    sum += bound.Bounds().center;
                    count++;
                }
            }

            if (count == 0)
            {
                return Direction.None;
            }

            Vector3 average = (sum / count) - center;

            return average.ToDirection();
        }

        Tuple2<Vector3, Vector3> ComputeDesiredTransform()
        {
            Bounds levelBounds = GetLevelBounds();
            // Zero size means nothing is visible; null tells callers to leave the transform alone.
            if (levelBounds.size != Vector3.zero && levelOrNull != null)
            {
                Direction direction = GetAnchorDirection(levelBounds.center);

                Vector3 viewportSize = viewPort.transform.TransformVector(viewPort.rect.size);

                // The factor fits both axes. Example: a viewport of 10x6 and bounds of 5x4 give
                // min(2, 1.5) = 1.5.
                float scale = Mathf.Min(viewportSize.x / levelBounds.size.x, viewportSize.y / levelBounds.size.y);
                // The factor multiplies the current scale, so the limits are divided by
                // localScale.x. Example: with scale 1.2 and scaleMax 1.5 the factor is capped at
                // 1.25, giving 1.5. Because Max runs last, scaleMin wins if the limits conflict.
                scale = Mathf.Min(scale, scaleMax / levelOrNull.transform.localScale.x);
                scale = Mathf.Max(scale, scaleMin / levelOrNull.transform.localScale.x);

                Vector2 viewPosition = viewPort.rect.center;
                Vector3 levelPosition = levelBounds.center;

                // An anchor aligns the matching edge of the content with the same viewport edge
                // instead of aligning centres; None keeps the centres.
                switch (direction)
                {
                    case Direction.Left:
                        // Rect sizes are in viewport local units here; TransformPoint below
                        // converts the point.
                        viewPosition.x = viewPosition.x - viewPort.rect.width / 2;
                        levelPosition.x = levelPosition.x - levelBounds.extents.x;
                        break;
                    case Direction.Rigth:
                        viewPosition.x = viewPosition.x + viewPort.rect.width / 2;
                        levelPosition.x = levelPosition.x + levelBounds.extents.x;
                        break;
                    case Direction.Up:
                        viewPosition.y = viewPosition.y + viewPort.rect.height / 2;
                        levelPosition.y = levelPosition.y + levelBounds.extents.y;
                        break;
                    case Direction.Down:
                        viewPosition.y = viewPosition.y - viewPort.rect.height / 2;
                        levelPosition.y = levelPosition.y - levelBounds.extents.y;
                        break;
                }

                // Subtracting the scaled offset of the chosen level point from the level's pivot
                // places that point on the viewport target after scaling; the cast drops z.
                viewPosition = viewPort.transform.TransformPoint(viewPosition);
                viewPosition -= (Vector2)(levelPosition - levelOrNull.transform.position) * scale;

                // Item1 is the target position and Item2 is the current scale multiplied by the
                // factor.
                return new Tuple2<Vector3, Vector3>(viewPosition, levelOrNull.transform.localScale * scale);
            }

            return null;
        }

        private void Scale()
        {
            if (levelOrNull == null)
            {
                return;
            }

            SafeDestroyTrajectory();

            Tuple2<Vector3, Vector3> desiredTransform = ComputeDesiredTransform();
            if (desiredTransform != null)
            {
                // Changes below both thresholds are skipped, so tiny refits do not start
                // animations.
                if ((desiredTransform.Item1 - levelOrNull.transform.localPosition).sqrMagnitude >
                    positionTrashhold * positionTrashhold ||
                    (desiredTransform.Item2 - levelOrNull.transform.localScale).sqrMagnitude >
                    scaleTrashhold * scaleTrashhold)
                {
                    // Animates the level transform toward both targets and receives
                    // SafeDestroyTrajectory as its callback.
                    trajectoryOrNull = new LinearTrajectory(TimerType.UnityGraphic, levelOrNull.transform, desiredTransform.Item1,
                        desiredTransform.Item2, trajectoryParameters, SafeDestroyTrajectory);
                }
            }
        }

        /// <summary>
        /// Does nothing when no trajectory exists, so lifecycle methods, Reset, Scale and the
        /// trajectory callback can all call it.
        /// </summary>
        void SafeDestroyTrajectory()
        {
            if (trajectoryOrNull == null)
            {
                return;
            }

            trajectoryOrNull.Dispose();
            trajectoryOrNull = null;
        }
    }
}
