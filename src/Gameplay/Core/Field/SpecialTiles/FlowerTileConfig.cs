/*
 * Tuning for flower tiles: timing, score bonus and pair count.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    [Serializable]
    public struct FlowerTileConfig
    {
        /// <summary>
        /// Range only limits the Inspector slider; values set from code are not clamped.
        /// </summary>
        [Range(1, 60)]
        public int activeTime;

        [Range(1, 10)]
        public int warningTime;

        public int matchingScoreBonus;

        [Range(1, 60)]
        public int pairsCount;
    }
}
