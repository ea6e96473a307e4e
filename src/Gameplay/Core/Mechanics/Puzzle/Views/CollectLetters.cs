/*
 * Builds a letter grid from a localized text. Each character becomes a slot, and every occurrence
 * of the lettersCount most frequent letters becomes a hidden element to collect. All other letters
 * show at once. Words are laid out on a grid with constraintCount columns, and disabled space
 * slots pad a row when the next word would not fit. The letters sent as puzzle content follow the
 * order of the elements array.
 */
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Utils.Audio;
using System;
using System.Linq;
using ApplangaSDK.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public class CollectLetters : CollectPuzzleBase {
        public string textId;
        public int lettersCount;
        public CollectLettersSlot slotPrefab;

        public override int PuzzleElementsCount {
            get { return lettersCount; }
        }

        protected override IPuzzleElement[] GenerateContent() {
            var collectElems = new System.Collections.Generic.List<IPuzzleElement>();
            var gridLayuot = GetComponent<GridLayoutGroup>();
            var columnCount = gridLayuot.constraintCount;
            var collectLetters = Applanga.GetString(textId, "NO TRANSLATION");
            // Spaces are dropped before counting. Characters are compared exactly, so upper and
            // lower case count as different letters.
            var letters = collectLetters.Replace(" ", string.Empty).GroupBy(c => c);
            // Picks up to lettersCount distinct letters, most frequent first. LINQ ordering is
            // stable, so ties keep the order in which letters first appear.
            var matchedLetters = letters.OrderByDescending(x => x.Count()).Select(g => g.Key).Take(lettersCount).ToArray();
            var lnCounter = 0;
            var collectWords = collectLetters.Split(' ');

            for (var wordIndex = 0; wordIndex < collectWords.Length; wordIndex++) {
                var word = collectWords[wordIndex];
                foreach (var letter in word) {
                    var inst = Instantiate(slotPrefab, transform);
                    var matched = matchedLetters.Contains(letter);
                    // Letters that are not targets start as collected, so they show revealed.
                    // Target letters start hidden, and each occurrence is its own element, so the
                    // element count can exceed lettersCount.
                    inst.Init(letter, true, !matched);

                    if (matched) {
                        collectElems.Add(inst);
                    }
                    lnCounter++;
                }

                // lnCounter counts cells used in the current row. For example, with 8 columns,
                // "CAT" leaves 5 free cells. If the next word is shorter than 5, it stays on the
                // row after one space. Otherwise, the 5 cells are filled with spaces and the row
                // restarts.
                if (lnCounter > 0 && lnCounter % columnCount != 0) {
                    var lastSpaces = columnCount - lnCounter % columnCount;
                    if(wordIndex+1 < collectWords.Length && collectWords[wordIndex+1].Length < lastSpaces) {
                        lastSpaces = 1;
                        lnCounter++;
                    } else {
                        lnCounter = 0;
                    }

                    for(int i = 0; i < lastSpaces; i++) {
                        var inst = Instantiate(slotPrefab, transform);
                        inst.Init(' ', false, true);
                    }
                } else {
                    // The word ended exactly at the row end, so no padding is needed and the next
                    // word starts a fresh row.
                    lnCounter = 0;
                }
            }

            return collectElems.ToArray();
        }

        protected override void OnSyncPuzzleContent(SyncPuzzleContent ev) {
            // Index i of this array matches elements[i], which is the index used in match events.
            ev.puzzleLetters = elements.Select(e => e.TileLetter).ToArray();
        }

        protected override void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev) {
            ev.sound = Sound.GameFieldLettersMatched;
        }
    }
}
