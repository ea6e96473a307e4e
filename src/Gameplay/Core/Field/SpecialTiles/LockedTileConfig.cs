/*
 * Serializable inclusive range of lock turns; GetTurnsCount picks a random value within it, e.g.
 * 2..4 yields 2, 3 or 4.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    [Serializable]
    public struct LockedTileConfig
    {
        [Range(1, 60)]
        public int minTurnsCount;

        [Range(1, 60)]
        public int maxTurnsCount;

        public int GetTurnsCount()
        {
            // Unity's integer Random.Range excludes its upper bound, hence the +1.
            return UnityEngine.Random.Range(minTurnsCount, maxTurnsCount + 1);
        }
    }
}
