/*
 * Fills the tile-set shop once the window starts. It creates one element per TileSetShop entry, in
 * entry order, for each entry that matches a configured tile set by type, and marks the one whose
 * type equals the current tile set type. Entries with no match are logged and skipped. A null
 * query result leaves the list empty, and a repeated entry produces a repeated element.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Windows.TileSetsShop
{
    public class TileSetsShopWindow : Window
    {
        public TileSetsShopElement elementPrefab;
        public RectTransform content;

        protected override void Start()
        {
            base.Start();

            var tileSets = GameplaySettings.Instance.tileSets;
            var currentTileSetType = EventManager.SyncBroadcast(new SyncCurrentTileSetType()).tileSetType;

            var syncShopEntries = EventManager.SyncBroadcast(new SyncShopEntries(ShopType.TileSetShop));
            if (syncShopEntries != null)
            {
                foreach (var entrie in syncShopEntries.entries)
                {
                    var index = Array.FindIndex(tileSets, x => x.type == entrie);
                    if (index != -1)
                    {
                        var element = Object.Instantiate(elementPrefab, content.transform);
                        // Init runs right after cloning, before the element's Start, which needs
                        // the tile set.
                        element.Init(tileSets[index], tileSets[index].type == currentTileSetType);
                    }
                    else
                    {
                        Debug.LogWarningFormat("Prefab not found for entrie {0} for tile set shop window", entrie);
                    }
                }
            }
        }
    }
}
