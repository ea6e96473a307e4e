/*
 * Carries a request to move the camera to a target object, with an offset, a speed in units per
 * second, an easing type and a completion callback. All fields are readonly and set only through
 * the constructor.
 */
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.CameraMotions
{
    struct EvMoveCameraToGameObject
    {
        public readonly GameObject target;
        public readonly float offset;
        public readonly float unitPerSecondSpeed;
        public readonly EasingFunction.Ease easingType;
        public readonly UnityAction onComplete;

        public EvMoveCameraToGameObject(GameObject target, float offset, float unitPerSecondSpeed, EasingFunction.Ease easingType, UnityAction onComplete)
        {
            this.target = target;
            this.offset = offset;
            this.unitPerSecondSpeed = unitPerSecondSpeed;
            this.easingType = easingType;
            this.onComplete = onComplete;
        }
    }
}
