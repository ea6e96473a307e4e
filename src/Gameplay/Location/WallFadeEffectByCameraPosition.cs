/*
 * On every EvUpdate, sets the sprite's alpha from the camera's x position across the 2D box. The
 * sprite is opaque at or left of the left edge, transparent at or right of the right edge, and
 * linear in between.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class WallFadeEffectByCameraPosition : MonoBehaviour
    {
        private BoxCollider2D box2d;
        private SpriteRenderer sprite;

        private void Awake()
        {
            box2d = GetComponent<BoxCollider2D>();
            sprite = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }

        private void Start()
        {
            ValidateView();
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        private void OnUpdate(EvUpdate ev)
        {
            ValidateView();
        }

        private void ValidateView()
        {
            var minX = box2d.bounds.min.x;
            var maxX = box2d.bounds.max.x;
            var camX = Camera.main.transform.position.x;
            if (maxX > minX)
            {
                var color = sprite.color;
                // For example, with minX 0, maxX 4 and camX 1, the alpha is 1 - 0.25 = 0.75.
                color.a = 1f - Mathf.Clamp((camX - minX) / (maxX - minX), 0f, 1f);
                sprite.color = color;
            }
            else
            {
                // A box with zero width would make the division fail. The alpha is left unchanged
                // and this warning repeats on every update.
                Debug.LogWarning("Bound has zero width");
            }
        }
    }
}
