/*
 * Moves a pin sideways as the location camera scrolls, giving a parallax effect. Start fixes a
 * horizontal range centred on the background sprite, and each EvLocationScrollChanged places the
 * pin according to where the clamped camera x falls in that range, capped at maxOffset.
 */
using System;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
    public class PinParallax : MonoBehaviour
    {
        [NotNull] public SpriteRenderer background;

        [Header("Speedup over camera moving")] public float lerp = 0.05f;

        public float maxOffset = 0.5f;

        /// <summary>
        /// Half-height of the camera at its largest zoom. Multiplied by the aspect ratio, it gives
        /// the half-width of the range.
        /// </summary>
        private const float locationCameraMaxOrthographicSize = 5.12f;

        private Vector3 initialPosition;
        private float minX, maxX;
        
        private void Start()
        {
            initialPosition = gameObject.transform.localPosition;

            var delta = locationCameraMaxOrthographicSize * Camera.main.aspect;
            minX = background.transform.position.x - delta;
            maxX = background.transform.position.x + delta;

            UpdatePosition();

            EventManager.Subscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnLocationScrollChanged(EvLocationScrollChanged ev)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            var camX = Mathf.Clamp(Camera.main.transform.position.x, minX, maxX);
            // The relative camera position is shifted to run from -0.5 to 0.5, then scaled by
            // lerp. With the default lerp of 0.05, the camera at minX gives -0.025, at the centre
            // 0, and at maxX +0.025. The magnitude is then capped at maxOffset and the sign kept.
            var coef = ((camX - minX) / (maxX - minX) - 0.5f) * lerp;
            transform.localPosition = initialPosition + Vector3.right * Mathf.Sign(coef) * Math.Min(Mathf.Abs(coef), maxOffset);
        }
    }
}
