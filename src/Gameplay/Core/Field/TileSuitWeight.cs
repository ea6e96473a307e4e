/*
 * Serializable weights for one tile suit: one for picking the suit and one for the tiles inside
 * it.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [Serializable]
    public class TileSuitWeight 
    {
        public TileSuitType TileSuitType;
        [Header("Weight for suit selection after all tiles from suit will be used at least once.")]
        public float weight;
        [Header("Weight for each tile inside suit after all kind of tiles will be used at least once.")]
        public RandomParameter tilesWeight;
    }
}
