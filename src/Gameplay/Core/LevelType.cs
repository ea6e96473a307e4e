/*
 * Level kinds, and the editor record that binds each kind to its mechanic controller and goal text
 * keys.
 */
using System;
using Assets.Scripts.Gameplay.Core.Mechanics;
using JetBrains.Annotations;

namespace Assets.Scripts.Gameplay.Core
{
    /// <summary>
    /// Values start at 2, so default(LevelType), which is 0, matches no member.
    /// </summary>
    public enum LevelType
    {
        CollectPuzzle = 2,
        
        FreeItem = 3,
        Classic = 4,
        
        CollectLetters = 5,
        CollectNumbers = 6,
    }

    [Serializable]
    public struct LevelTypeDesc
    {
        public LevelType type;

        /// <summary>
        /// NotNull is a static-analysis annotation only; nothing here enforces it at runtime.
        /// </summary>
        [NotNull]
        public MechanicControllerBase controller;

        [NotNull]
        public string levelGoal;

        [NotNull]
        public string levelScoreGoal;
    }
}
