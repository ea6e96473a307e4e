/*
 * Sync query that carries tiles; a responder sets contains to say whether any of them are puzzle
 * tiles.
 */
using Assets.Scripts.Gameplay.Core.Field;

namespace Assets.Scripts.Gameplay.Core.Mechanics {
    public class SyncContainsPuzzleTiles {
        public readonly Tile[] tiles;
        public bool contains;

        public SyncContainsPuzzleTiles(Tile[] tiles) {
            this.tiles = tiles;
        }
    }
}
