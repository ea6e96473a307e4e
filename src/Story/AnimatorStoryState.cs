/*
 * Serializable pair mapping a story point event to an Animator state name.
 */
using System;
using JetBrains.Annotations;

namespace Assets.Scripts.Story
{
    [Serializable]
    public struct AnimatorStoryState
    {
        public StoryPointEvent storyEvent;

        public string animatorStateName;
    }
}
