/*
 * Moves the camera horizontally to a target on request. Each EvMoveCameraToGameObject event queues
 * four commands on this component's own executor: turn location scrolling off, run the motion,
 * turn scrolling back on, then invoke the event's completion callback. The motion command calls
 * PlayMotion. Its coroutine eases the camera's x toward the target's x plus an offset, at a speed
 * in units per second, and keeps y and z. It broadcasts EvSetLocationScrollByCamera every frame so
 * location scrolling follows the camera.
 */
using System;
using System.Collections;
using Assets.Scripts.Gameplay.CameraMotions.Commands;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;
using static Assets.Scripts.Utils.EasingFunction;

namespace Assets.Scripts.Gameplay.CameraMotions
{
    [RequireComponent(typeof(Camera))]
    public class CameraMotionController : MonoBehaviour
    {
        Camera targetCamera;
        /// <summary>
        /// Owned by this component and disposed in OnDestroy; commands from repeated events are
        /// appended to the same queue.
        /// </summary>
        readonly Executor executor = new Executor("CameraMotionController");

        void Awake()
        {
            targetCamera = GetComponent<Camera>();
        }

        void OnEnable()
        {
            EventManager.Subscribe<EvMoveCameraToGameObject>(OnScrollLocationToGameObject);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<EvMoveCameraToGameObject>(OnScrollLocationToGameObject);
        }

        void OnDestroy()
        {
            executor.Dispose();
        }

        void OnScrollLocationToGameObject(EvMoveCameraToGameObject ev)
        {
            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(false)));
            executor.AddCommand(new CmdMoveCameraToGameObject(this, ev.target, ev.offset, ev.unitPerSecondSpeed, ev.easingType));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(true)));
            executor.AddCommand(new CmdInvokeUnityAction(ev.onComplete));
        }

        public void PlayMotion(GameObject target, float offset, float unitPerSecondSpeed, Ease easingType, Action onComplete)
        {
            StartCoroutine(MoveCamera(targetCamera, target, offset, unitPerSecondSpeed, easingType, onComplete));
        }

        static IEnumerator MoveCamera(Camera camera, GameObject target, float offset, float initialSpeed, Ease easingType, Action onComplete)
        {
            // Signed x gap still to close, e.g. camera x 10, target x 4 and offset 1 give 10 - 1 -
            // 4 = 5.
            float initialDiff = Distance(camera.gameObject, target, offset);

            EasingFunction.Function easeFunction = EasingFunction.GetEasingFunction(easingType);
            float elapasedTime = 0f;

            // A gap of 5 at 2 units per second lasts 2.5 s; a zero gap gives zero duration and
            // skips the loop.
            float durationInSec = Math.Abs(initialDiff)/initialSpeed;
            while (elapasedTime < durationInSec)
            {
                elapasedTime += Time.deltaTime;
                // Eases from initialDiff down to 0, so the camera starts where it is and ends at
                // target x plus offset.
                var newOffset = easeFunction(initialDiff, 0f, elapasedTime/durationInSec);
                camera.transform.position = new Vector3(target.transform.position.x + offset + newOffset, camera.transform.position.y, camera.transform.position.z);

                EventManager.Broadcast(new EvSetLocationScrollByCamera(camera));
                yield return null;
            }

            // The final sync broadcast is sent only together with a callback.
            if(onComplete != null)
            {
                EventManager.Broadcast(new EvSetLocationScrollByCamera(camera));
                onComplete.Invoke();
            }
        }

        static float Distance(GameObject camera, GameObject target, float offset)
        {
            return camera.transform.position.x - offset - target.transform.position.x;
        }
    }
}
