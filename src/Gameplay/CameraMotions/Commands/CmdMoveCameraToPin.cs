/*
 * Camera-move command whose target is the pin for a level index, found by a synchronous query,
 * with zero x offset; defaults to 2 units per second and linear easing.
 */
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using static Assets.Scripts.Utils.EasingFunction;

namespace Assets.Scripts.Gameplay.CameraMotions.Commands
{
    public class CmdMoveCameraToPin : CmdMoveCameraBase
    {
        readonly int levelIndex;
        Executor executor;

        public CmdMoveCameraToPin(int levelIndex, float unitPerSecondSpeed = 2f, Ease easingType = Ease.Linear) : base(unitPerSecondSpeed, easingType) {this.levelIndex = levelIndex; }
        protected override float Offset { get { return 0f; } }

        protected override GameObject FindTarget()
        {
            // A null pin gives a null target, which the base command logs and treats as complete.
            var pin = EventManager.SyncBroadcast(new SyncPin(levelIndex)).pin;
            return pin != null ? pin.gameObject : null;
        }
    }
}
