/*
 * Puzzle element that reports progress through an Animator instead of visibility. On being marked
 * collected, it can increment a named integer parameter, set a named bool parameter to true, or do
 * both. Each parameter is skipped when its name is empty.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public class PuzzleElementAnimator : MonoBehaviour, IPuzzleElement {
        [NotNull]
        public Animator animator;
        [NotNull]
        public Sprite tileOption;
        public string incAnimatorParameterOnCollect;
        public string boolAnimatorParameterOnCollect;

        private bool collected;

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

        public char TileLetter {
            get { return ' '; }
        }

        /// <summary>
        /// Only a true value acts. Setting false does not reset the animator, and each true
        /// assignment increments again; the base view guards this by skipping already collected
        /// elements.
        /// </summary>
        private void Validate() {
            if (collected) {
                if (!string.IsNullOrEmpty(incAnimatorParameterOnCollect)) {
                    // Reads the current value first, so a counter at 2 becomes 3.
                    var value = animator.GetInteger(incAnimatorParameterOnCollect);
                    animator.SetInteger(incAnimatorParameterOnCollect, value + 1);
                }
                if (!string.IsNullOrEmpty(boolAnimatorParameterOnCollect)) {
                    animator.SetBool(boolAnimatorParameterOnCollect, true);
                }
            }
        }
    }
}
