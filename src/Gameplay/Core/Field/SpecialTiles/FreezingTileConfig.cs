/*
 * Tuning for freezing tiles: active time, warning time and matching score bonus.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    [Serializable]
    public struct FreezingTileConfig
    {
        [Range(1, 60)]
        public int activeTime;

        [Range(1, 10)]
        public int warningTime;

        /// <summary>
        /// Unbounded, unlike the two Range-limited timing fields.
        /// </summary>
        public int matchingScoreBonus;
    }
}
