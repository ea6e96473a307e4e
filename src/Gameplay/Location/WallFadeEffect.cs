/*
 * Fades a wall sprite and its Spine skeletons in or out depending on which side of the wall's 2D
 * box the camera is on. The child 3D collider is enabled only while the wall is visible. Start
 * applies the result instantly, and scroll events animate it over wallFadeEffectDuration. state
 * remembers the last side, so a fade starts only when the camera moves fully past the opposite
 * edge. Inside the box, nothing changes.
 */
using System.Collections;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class WallFadeEffect : MonoBehaviour
    {
        public SkeletonAnimation[] animations = new SkeletonAnimation[0];

        private enum State
        {
            None,
            StateLeft,
            StateRight
        }

        /// <summary>
        /// Normally the wall is opaque when the camera is right of it and transparent when left of
        /// it. This flag swaps the two.
        /// </summary>
        public bool reverse;

        private BoxCollider2D box2d;
        private BoxCollider box;
        private SpriteRenderer sprite;
        private State state;

        private void Awake()
        {
            box2d = GetComponent<BoxCollider2D>();
            box = GetComponentInChildren<BoxCollider>();
            sprite = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void Start()
        {
            ValidateView(false);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnLocationScrollChanged(EvLocationScrollChanged ev)
        {
            ValidateView(true);
        }

        private void ValidateView(bool animated)
        {
            var minX = box2d.bounds.min.x;
            var maxX = box2d.bounds.max.x;
            var camX = Camera.main.transform.position.x;
            // None at start lets either side apply first. If the camera starts inside the box,
            // nothing is applied until it leaves.
            if (camX > maxX && (state == State.StateLeft || state == State.None))
            {
                state = State.StateRight;
                // From Start the duration is 0, so the loop is skipped and the final alpha is set
                // at once.
                StartCoroutine(PlayEffect(state, reverse ? 0f : 1f, animated ? GameplaySettings.Instance.wallFadeEffectDuration : 0f));
            }
            else if (camX < minX && (state == State.StateRight || state == State.None))
            {
                state = State.StateLeft;
                StartCoroutine(PlayEffect(state, reverse ? 1f : 0f, animated ? GameplaySettings.Instance.wallFadeEffectDuration : 0f));
            }
        }

        private IEnumerator PlayEffect(State targetState, float targetAlpha, float targetDuration)
        {
            var elapsedTime = 0f;
            var color = sprite.color;
            var initialAlpha = color.a;
            // The duration scales with the remaining alpha distance. Going from 0.4 to 1 with a
            // setting of 0.5 takes 0.3 seconds.
            var duration = Mathf.Abs(initialAlpha - targetAlpha) * targetDuration;
            // The loop ends if a newer fade changed state, if time runs out, or if there is
            // effectively nothing to fade.
            while (state == targetState && elapsedTime <= duration && duration > float.Epsilon)
            {
                elapsedTime += Time.deltaTime;
                color.a = EasingFunction.Linear(initialAlpha,
                    targetAlpha,
                    elapsedTime / duration);
                sprite.color = color;
                foreach (var anim in animations)
                {
                    anim.skeleton.a = color.a;
                }

                yield return null;
            }

            // A fade replaced by a newer one stops here, leaving the alpha and the collider to
            // that newer fade.
            if (state != targetState)
            {
                yield break;
            }

            color.a = targetAlpha;
            sprite.color = color;
            foreach (var anim in animations)
            {
                anim.skeleton.a = color.a;
            }
            // The collider is off only when the wall is fully transparent, so it stops catching
            // physics raycasts while faded out.
            box.enabled = sprite.color.a > 0;
        }
    }
}
