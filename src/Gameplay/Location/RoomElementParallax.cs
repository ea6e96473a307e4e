/*
 * Slides a sprite left as the camera moves right, scaled by lerp, on each EvLocationScrollChanged.
 * The camera range is computed once in Awake as the sprite's bounds widened by one screen width on
 * each side, so the shift stops changing once the camera leaves that range.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RoomElementParallax : MonoBehaviour
    {
        [Header("Speedup over camera moving")] public float lerp;

        private Vector3 initialPosition;
        private SpriteRenderer sprite;
        private float minX, maxX;

        private void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();
            initialPosition = gameObject.transform.localPosition;

            var actualCamHeight = Camera.main.orthographicSize * 2;
            // Width in world units is the height times the screen aspect. For example, an
            // orthographic size of 5 gives a height of 10, and at 1920×1080 a width of about 17.8.
            var actualCamWidth = actualCamHeight / Screen.height * Screen.width;
            minX = sprite.bounds.min.x - actualCamWidth;
            maxX = sprite.bounds.max.x + actualCamWidth;
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnLocationScrollChanged(EvLocationScrollChanged ev)
        {
            var camX = Mathf.Clamp(Camera.main.transform.position.x, minX, maxX);
            var delta = camX - minX;
            // For example, a camera 10 units past minX with lerp 0.1 moves the sprite 1 unit left
            // of its start position.
            transform.localPosition = initialPosition + Vector3.left * delta * lerp;
        }
    }
}
