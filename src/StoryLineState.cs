/*
 * Serializable record of a position in the story line: a story point element, an object index and
 * a step within it, and whether it has been shown.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class StoryLineState
    {
        public ElementId storyPoint;
        public int storyObjectIndex;
        public int storyObjectStep;
        public bool shown;

        public StoryLineState(ElementId storyPoint, int storyObjectIndex, int storyObjectStep, bool shown = false)
        {
            this.storyPoint = storyPoint;
            this.storyObjectIndex = storyObjectIndex;
            this.storyObjectStep = storyObjectStep;
            this.shown = shown;
        }

        public override string ToString()
        {
            // Space-separated fields; for example, index 2, step 1 and not shown ends in "2 1
            // False".
            return string.Format("{0} {1} {2} {3}", storyPoint, storyObjectIndex, storyObjectStep, shown);
        }
    }
}
