/*
 * Holds the puzzle's tile options and which of its elements have been matched. On Start it asks
 * for the puzzle content through SyncPuzzleContent and builds one TileOption per sprite or letter.
 * It answers queries for those options and for whether given tiles belong to the puzzle.
 * Subclasses set the flags, and the goal is reported once all are set.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers
{
    public class SyncPuzzleContent
    {
        public Sprite[] puzzleSprites;
        public char[] puzzleLetters;
    }

    public class SyncPuzzleTileOptions
    {
        public List<TileOption> puzzleTileOptions;
    }

    public struct EvPuzzleElementsMatched
    {
        public List<int> elementIndexes;

        public EvPuzzleElementsMatched(List<int> elementIndexes)
        {
            this.elementIndexes = elementIndexes;
        }
    }

    public class PuzzleControllerBase : MechanicControllerBase
    {
        public bool openAllCorrespondingElementsOnMatch;
        protected List<TileOption> tileOptions = new List<TileOption>();
        protected bool[] elementMatched;

        protected override void Start()
        {
            base.Start();

            // Sprites win when both are supplied. A repeated sprite or letter reuses the earlier
            // option's typeId; new ones take ids counting up from one above
            // puzzleTileOptionStartIndex, so letters A, B, A give start+1, start+2, start+1.
            var syncData = EventManager.SyncBroadcast(new SyncPuzzleContent());
            int id = TileOption.puzzleTileOptionStartIndex;
            if (syncData.puzzleSprites != null)
            {
                foreach (var sprite in syncData.puzzleSprites)
                {
                    var option = tileOptions.FirstOrDefault(o => o.sprites[0] == sprite);
                    tileOptions.Add(new TileOption(option != null ? option.typeId : ++id, new []{sprite}, '\0', 0f, TileSuitType.Puzzle));
                }
            }
            else if(syncData.puzzleLetters != null)
            {
                foreach(var letter in syncData.puzzleLetters)
                {
                    var option = tileOptions.FirstOrDefault(o => o.letter == letter);
                    tileOptions.Add(new TileOption(option != null ? option.typeId : ++id, null, letter, 0f, TileSuitType.Letter));
                }
            }

            // There is one flag per element, duplicates included. With no content the array is
            // empty, and TrueForAll below returns true.
            elementMatched = new bool[tileOptions.Count];
        }

        protected virtual void OnEnable()
        {
            EventManager.Subscribe<SyncPuzzleTileOptions>(OnSyncPuzzleTileOptions);
            EventManager.Subscribe<SyncContainsPuzzleTiles>(OnSyncContainsPuzzleTiles);
        }

        protected virtual void OnDisable()
        {
            EventManager.Unsubscribe<SyncPuzzleTileOptions>(OnSyncPuzzleTileOptions);
            EventManager.Unsubscribe<SyncContainsPuzzleTiles>(OnSyncContainsPuzzleTiles);
        }

        void OnSyncPuzzleTileOptions(SyncPuzzleTileOptions ev)
        {
            // Without the flag, the caller receives the controller's own list instance. Unity
            // calls OnEnable before Start, so a query arriving earlier sees an empty list.
            ev.puzzleTileOptions = openAllCorrespondingElementsOnMatch ? tileOptions.Distinct().ToList() : tileOptions;
        }

        protected void CheckLevelCompletion()
        {
            bool completed = Array.TrueForAll(elementMatched, x => x);

            if (completed)
            {
                ScheduleComplete();
            }
        }

        void OnSyncContainsPuzzleTiles(SyncContainsPuzzleTiles ev)
        {
            // Only ever sets contains to true, so the caller's initial value stands when no tile
            // type matches.
            if(tileOptions.Exists(x => ev.tiles.Any(t => t.TypeId == x.typeId)))
            {
                ev.contains = true;
            }
        }
    }
}
