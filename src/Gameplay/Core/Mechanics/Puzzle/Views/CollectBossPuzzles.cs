/*
 * Boss puzzle view with no per-element content. It counts matched elements and turns the count
 * into a progress value from 0 to 1. That value drives the progress bar and character events and
 * is set again on Start and after each match. The running count is also written to every animator.
 * The puzzle sprites it supplies are made by cycling the configured sprite list up to
 * elementsCount.
 */
using ApplangaSDK.Unity;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    /// <summary>
    /// Shows progress bar that filled after pairs matching.
    /// Shows character's emotion that depends on progress bar.
    /// </summary>
    public class CollectBossPuzzles : CollectPuzzleBase {
        public UnityEventFloat updateProgressBar;
        public UnityEventFloat updateCharacter;
        public Animator[] animators = new Animator[0];
        public Sound matchSound;

        [NotNull]
        public Sprite[] sprites;

        [Range(1, 20)]
        public int elementsCount;
        /// <summary>
        /// When set, the progress bar gets 1 minus the progress, so it drains instead of filling.
        /// The character event always gets the raw progress.
        /// </summary>
        public bool inverseProgress;

        /// <summary>
        /// A running total that is not capped at elementsCount, so progress can go past 1 if more
        /// indexes arrive than expected.
        /// </summary>
        private int elementsCollected;

        protected override void Start() {
            base.Start();

            ValidateView();
        }

        private void ValidateView() {
            updateProgressBar.Invoke(!inverseProgress ? Progress : 1f - Progress);
            updateCharacter.Invoke(Progress);
        }

        public override int PuzzleElementsCount {
            get { return elementsCount; }
        }

        /// <summary>
        /// Returns no elements; this view tracks matches only through its count in
        /// OnPuzzleElementsMatched, which does not call the base implementation.
        /// </summary>
        protected override IPuzzleElement[] GenerateContent() {
            return new IPuzzleElement[0];
        }

        protected override void OnPuzzleElementsMatched(EvPuzzleElementsMatched ev) {
            // Adds the number of indexes in the event. For example, a pair reported as two indexes
            // after 3 earlier gives 5.
            elementsCollected += ev.elementIndexes.Count;
            foreach (var animator in animators) {
                animator.SetInteger("MatchedPairsCount", elementsCollected);
            }
            ValidateView();
        }

        protected override void OnSyncPuzzleContent(SyncPuzzleContent ev) {
            var sprites = new Sprite[elementsCount];
            for (var i = 0; i < sprites.Length; i++) {
                // Cycles through the configured sprites. With 3 sprites and elementsCount 5, the
                // sprites used are 0,1,2,0,1. At least one sprite is needed for the modulo.
                sprites[i] = this.sprites[i%this.sprites.Length];
            }
            ev.puzzleSprites = sprites;
        }

        protected override void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev) {
            ev.sound = matchSound;
        }

        private float Progress {
            // For example, 3 collected out of 10 gives 0.3; with inverseProgress the bar receives
            // 0.7. The Range attribute keeps elementsCount at 1 or more in the inspector.
            get { return (float) elementsCollected/elementsCount; }
        }
    }
}
