/*
 * Puzzle view whose elements are the IPuzzleElement components already placed under it in the
 * hierarchy. Each element's sprite is sent as puzzle content, and the matching sound can be set in
 * the inspector.
 */
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Utils.Audio;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    public class CollectPuzzle : CollectPuzzleBase {
        public Sound soundOnCollect = Sound.GameFieldPuzzleMatched;

        public override int PuzzleElementsCount {
            // Queries the hierarchy on every access. By default GetComponentsInChildren skips
            // inactive objects, so this count can differ from the array captured in Awake if
            // children are toggled.
            get { return GetComponentsInChildren<IPuzzleElement>().Length; }
        }

        protected override IPuzzleElement[] GenerateContent() {
            return GetComponentsInChildren<IPuzzleElement>();
        }

        protected override void OnSyncPuzzleContent(SyncPuzzleContent ev) {
            ev.puzzleSprites = elements.Select(e => e.TileOption).ToArray();
        }

        protected override void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev) {
            ev.sound = soundOnCollect;
        }
    }
}
