/*
 * Holds a level, an ordered tile pair and a completion callback in one object. This lets them
 * travel as the single argument of a CmdInvokeUnityAction, which TileClickHandler uses to call
 * PlayMatchChoreography.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils.Collections;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Mechanics {
    public class MatchTilesParameters {
        public readonly Level level;
        public readonly Tuple2<Tile, Tile> tiles;
        /// <summary>
        /// A callback run after the match, which the caller supplies; TileClickHandler passes one
        /// that broadcasts EvTilesMatched.
        /// </summary>
        public readonly UnityAction onTilesMatched;

        public MatchTilesParameters(Level level, Tuple2<Tile, Tile> tiles, UnityAction onTilesMatched) {
            this.level = level;
            this.tiles = tiles;
            this.onTilesMatched = onTilesMatched;
        }
    }
}
