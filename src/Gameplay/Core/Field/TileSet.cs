/*
 * Holds the art for one tile skin. Tile.InitBackground and SetFace take their background, face
 * variant and shadow sprites from here, along with a set of suits.
 */
using System.Linq;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class TileSet : MonoBehaviour
    {
        public ConsumableType type;

        public Sprite icon;
        public string title;
        public string description;

        public Sprite backgroundFace;
        public Sprite backgroundFaceGreen;
        public Sprite backgroundFaceYellow;
        public Sprite backgroundNape;
        public Sprite shadow;

        public SkeletonAnimation hiddenEffectPrefab;

        [NotNull] public TileSuit[] tileSuits = new TileSuit[0];

        /// <summary>
        /// Returns the first suit of the given type, or null if there is none.
        /// </summary>
        [CanBeNull]
        public TileSuit GetSuit(TileSuitType type)
        {
            return tileSuits.FirstOrDefault(t => t.type == type);
        }
    }
}
