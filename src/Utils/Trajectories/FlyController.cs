/*
 * Runs a trajectory on a GameObject through an added component. When the trajectory completes, the
 * component runs an optional callback, disposes the trajectory and destroys the whole GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Trajectories
{
    public class FlyController : MonoBehaviour
    {
        public static void AddFlyer(GameObject target, TrajectoryBase trajectory, UnityAction onCompleteOrNull = null)
        {
            var comp = target.AddComponent<FlyController>();

            comp.trajectoryOrNull = trajectory;
            comp.onCompleteOrNull = onCompleteOrNull;
            
            // Routes the trajectory's completion here, so the callback runs before the object is
            // destroyed.
            trajectory.onComplete = comp.OnTrajectoryComplete;
        }

        private TrajectoryBase trajectoryOrNull;
        private UnityAction onCompleteOrNull;
        private bool destroyOnComplete;

        private void OnDestroy()
        {
            Clear();
            onCompleteOrNull = null;
        }

        private void OnTrajectoryComplete()
        {
            if (onCompleteOrNull != null)
            {
                onCompleteOrNull();
                onCompleteOrNull = null;
            }

            Clear();
        }
 
        /// <summary>
        /// Destroys the whole GameObject, not just this component; the null check keeps the
        /// trajectory from being disposed twice when OnDestroy follows completion.
        /// </summary>
        private void Clear()
        {
            if (trajectoryOrNull != null)
            {
                trajectoryOrNull.Dispose();
                trajectoryOrNull = null;
            }

            Destroy(gameObject);
        }
    }
}
