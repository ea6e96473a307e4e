/*
 * Describes one kind of tile: an id, candidate sprites, a letter, a selection weight and a suit.
 * Equality and hashing use only typeId, so options with the same id count as the same kind
 * whatever their sprites or weight.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [Serializable]
    public class TileOption : TileOptionBase, IEquatable<TileOption>
    {
        public readonly int typeId;
        public readonly float weight;
        public readonly TileSuitType suitType;

        /// <summary>
        /// Special ids start at 1 &lt;&lt; 24 = 16777216 (flower at that value, rabbit at
        /// 16777217), and puzzle ids start at 1 &lt;&lt; 25 = 33554432.
        /// </summary>
        public static readonly int specialTileOptionStartIndex = 1 << 24;
        public static readonly int flowerTileOptionIndex = specialTileOptionStartIndex;
        public static readonly int rabbitTileOptionIndex = specialTileOptionStartIndex + 1;
        public static readonly int puzzleTileOptionStartIndex = 1 << 25;



        public TileOption(int typeId, Sprite[] sprites, char letter, float weight, TileSuitType suitType)
        {
            this.typeId = typeId;
            this.sprites = sprites;
            this.letter = letter;
            this.weight = weight;
            this.suitType = suitType;
        }

        /// <summary>
        /// Equality is by id only: a null argument gives false, and the same reference gives true.
        /// </summary>
        public bool Equals(TileOption other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return typeId == other.typeId;
        }

        public override int GetHashCode()
        {
            return typeId.GetHashCode();
        }
    }
}
