/*
 * Serializable view settings for one special tile type: overlay icon and overlay sprite with their
 * positions, and whether a counter is shown.
 */
using System;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    [Serializable]
    public class SpecialTileViewDesc
    {
        public TileType type;

        public Sprite overlayIcon;

        public Vector3 overlayIconPosition;

        public Sprite overlaySprite;
        /// <summary>
        /// New instances start with this fixed offset unless serialized data overrides it.
        /// </summary>
        public Vector3 overlaySpritePosition = new Vector3(-0.59f, 0.77f, -0.0003f);

        public bool showCounter;
    }
}
