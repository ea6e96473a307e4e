/*
 * Puzzle element that shows or hides its Image and SpriteRenderer based on its collected state.
 * reverseMode flips that rule, so collecting hides it instead. It also carries the sprite that
 * CollectPuzzle reports as content.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public class PuzzleElement : MonoBehaviour, IPuzzleElement {
        [NotNull]
        public Sprite tileOption;
        [Header("Should element be hidden on collect")]
        public bool reverseMode;

        private bool collected;

        private Image image;
        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Either component may be missing, which is why Validate checks each one for null.
        /// </summary>
        private void Awake() {
            image = GetComponent<Image>();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Applies the starting state. An uncollected element is hidden, or shown when reverseMode
        /// is set.
        /// </summary>
        private void Start() {
            Validate();
        }

        public bool Collected {
            get { return collected; }
            set {
                collected = value;
                Validate();
            }
        }

        public Sprite TileOption {
            get { return tileOption; }
        }

        /// <summary>
        /// Sprite-based elements have no letter, so they return a space.
        /// </summary>
        public char TileLetter {
            get { return ' ';}
        }

        private void Validate() {
            // For example, with reverseMode on, collecting sets show to false and hides the
            // element.
            var show = !reverseMode ? Collected : !Collected;
            if (image != null) {
                image.enabled = show;
            }
            if (spriteRenderer != null) {
                spriteRenderer.enabled = show;
            }
        }
    }
}
