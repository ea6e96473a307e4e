/*
 * Puzzle view in which each character of code becomes a hidden slot to collect. Element index i
 * matches code[i], and the same characters, in the same order, are sent as the puzzle letters.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public class CollectNumbers : CollectPuzzleBase {
        public string code;
        public CollectLettersSlot slotPrefab;

        public override int PuzzleElementsCount {
            // Matches the number of elements GenerateContent creates, one per character.
            get { return code.Length; }
        }

        protected override IPuzzleElement[] GenerateContent() {
            var elements = new IPuzzleElement[code.Length];
            for (var i = 0; i < code.Length; i++) {
                var inst = Instantiate(slotPrefab, transform);
                // Every character starts uncollected. Unlike CollectLetters, no characters start
                // revealed and no padding slots are added.
                inst.Init(code[i], true, false);
                elements[i] = inst;
            }
            return elements;
        }

        protected override void OnSyncPuzzleContent(SyncPuzzleContent ev) {
            ev.puzzleLetters = code.ToArray();
        }

        protected override void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev) {
            ev.sound = Sound.GameFieldNumbersMatched;
        }
    }
}
