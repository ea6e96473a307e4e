/*
 * Tuning for timer-bonus tiles: active time, warning time and time bonus, all limited by Range in
 * the Inspector.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    [Serializable]
    public struct TimerBonusTileConfig
    {
        [Range(1, 60)]
        public int activeTime;

        [Range(1, 10)]
        public int warningTime;

        [Range(1, 60)]
        public int timeBonus;
    }
}
