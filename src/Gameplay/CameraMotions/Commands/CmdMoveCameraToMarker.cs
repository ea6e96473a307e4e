/*
 * Two commands that bring the camera to the marker a CameraMarkerDesc names. The first leaves the
 * motion to CmdMoveCameraBase with the given speed and easing, and supplies the target through a
 * synchronous SyncCameraMarker query and an offset. The fast one only broadcasts
 * EvSetLocationScrollToMarker and finishes inside Execute.
 */
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using static Assets.Scripts.Utils.EasingFunction;

namespace Assets.Scripts.Gameplay.CameraMotions.Commands
{
    public class CmdMoveCameraToMarker : CmdMoveCameraBase
    {
        readonly CameraMarkerDesc desc;
        Executor executor;

        public CmdMoveCameraToMarker(CameraMarkerDesc desc, float unitPerSecondSpeed, Ease easingType = Ease.Linear) : base(unitPerSecondSpeed, easingType) { this.desc = desc; }

        /// <summary>
        /// Scales with the screen's width-to-height ratio: aspect 16/9 ≈ 1.78 with pivot 0.5 gives
        /// −5.12 × 1.78 × 0.5 ≈ −4.55.
        /// </summary>
        protected override float Offset { get { return -5.12f * Camera.main.aspect * desc.pivot; } }

        protected override GameObject FindTarget()
        {
            return EventManager.SyncBroadcast(new SyncCameraMarker(desc.MarkerId)).marker;
        }
    }

    public class CmdMoveCameraToMarkerFast : ICommand
    {
        readonly CameraMarkerDesc desc;
        Executor executor;

        public CmdMoveCameraToMarkerFast(CameraMarkerDesc desc) { this.desc = desc; }

        public void Execute(Executor executor)
        {
            // an ugly solution but it works.
            // simply some broadcasters are too late to being activated
            for(int i = 0; i < 10; ++i)
            {
                EventManager.Broadcast(new EvSetLocationScrollToMarker(desc));
            }
            // Marked done before the executor is asked to check, so that check sees this command
            // as finished.
            Completed = true;
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }
        public void Dispose() {}
    }
}
