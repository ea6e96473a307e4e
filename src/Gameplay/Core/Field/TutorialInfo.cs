/*
 * Serializable wrapper so an array of predefined tutorial entries can be edited as one field.
 */
using System;
using JetBrains.Annotations;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [Serializable]
    public struct TutorialInfo
    {
        public PredefinedTutorialInfo[] tutorialInfo;

    }

}
