/*
 * Marks puzzle elements as collected when tiles of their type are matched, then checks whether
 * every element is done.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers
{
    public class CollectPuzzleController : PuzzleControllerBase
    {
        protected override void OnEnable()
        {
            base.OnEnable();

            EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);

        }

        protected override void OnDisable()
        {
            base.OnDisable();

            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
        }

        void OnTilesMatched(EvTilesMatched ev)
        {
            List<int> elements = new List<int>();

            // Only the first tile's TypeId is compared. Take option types [5, 7, 5] with the flag
            // off: a first match of type 5 marks element 0 and a second marks element 2. With the
            // flag on, one match marks both.
            for (int index = 0; index < tileOptions.Count; index++)
            {
                if(tileOptions[index].typeId == ev.tiles.Item1.TypeId && !elementMatched[index])
                {
                    elementMatched[index] = true;
                    elements.Add(index);

                    if (!openAllCorrespondingElementsOnMatch)
                    {
                        break;
                    }
                }
            }

            if(elements.Count > 0)
            {
                EventManager.Broadcast(new EvPuzzleElementsMatched(elements));
                CheckLevelCompletion();
            }
        }
    }
    
}
