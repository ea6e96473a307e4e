/*
 * Turns tile clicks into selection and matching. At most one tile is selected at a time. Clicking
 * it again deselects it, and clicking another tile with the same TypeId starts a match. Clicking
 * any other tile moves the selection. A match queues, on this handler's own executor, a parallel
 * prepare-to-remove step for both tiles. It then queues the controller's match choreography, whose
 * callback broadcasts EvTilesMatched.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Mechanics {
    public class TileClickHandler {
        private readonly TileMatchingController matchingController;
        /// <summary>
        /// The selected tile, or null when nothing is selected.
        /// </summary>
        private Tile activeTile;
        /// <summary>
        /// Owned by this handler and released through Dispose.
        /// </summary>
        private readonly Executor executor = new Executor("TileClickHandler");

        public TileClickHandler(TileMatchingController matchingController) {
            this.matchingController = matchingController;
        }

        public void Dispose() {
            executor.Dispose();
        }

        /// <summary>
        /// Always returns true, whichever branch runs.
        /// </summary>
        public bool ToggleTile(Level level, Tile tile) {
            // A tile with an effect scheduled ignores the click and leaves the selection as it is.
            if (tile.IsEffectScheduled) {
                return true;
            }

            // The selection is used only if the stored tile still reports Selected.
            if (activeTile && activeTile.Selected) {
                if (activeTile == tile) {
                    ResetActiveTile();
                    return true;
                }

                // A tile of a different type falls through to SelectTile, so the selection moves
                // to it.
                if (activeTile.TypeId == tile.TypeId) {
                    TakeAway(level, activeTile, tile);
                    // Clears the reference so the next click starts a new selection.
                    activeTile = null;
                    return true;
                }
            }

            SelectTile(tile);
            return true;
        }

        /// <summary>
        /// Clears the old tile's Selected flag before storing the new one. The selection sound
        /// plays only when a tile is selected, not when the selection is reset.
        /// </summary>
        private void SelectTile(Tile tile) {
            if (activeTile) {
                activeTile.Selected = false;
            }

            activeTile = tile;

            if (activeTile) {
                activeTile.Selected = true;
                EventManager.Broadcast(new EvPlaySound(Sound.GameFieldTileSelection));
            }
        }

        private void ResetActiveTile() {
            SelectTile(null);
        }

        private void TakeAway(Level level, Tile tile1, Tile tile2) {
            // Orders the pair by column, lower x first. For example, tiles at x 5 and x 2 become
            // the pair (x 2, x 5). On equal x, the earlier selected tile comes first.
            var tiles = tile1.CellCoord.x > tile2.CellCoord.x ? new Tuple2<Tile, Tile>(tile2, tile1) : new Tuple2<Tile, Tile>(tile1, tile2);

            MatchTiles(
                    level,
                    tiles,
                    MatchReason.None,
                    () => EventManager.Broadcast(new EvTilesMatched(tiles, MatchReason.None))
            );
        }

        private void MatchTiles(Level level, Tuple2<Tile, Tile> tiles, MatchReason reason, UnityAction onTilesMatched) {
            // The prepare step is queued only for MatchReason.None, which is the only reason
            // TakeAway passes.
            if (reason == MatchReason.None) {
                var cmdParallel = new CmdParallel();
                for (var i = 0; i < 2; ++i) {
                    var isMovingTile = i == 0;
                    var theTile = isMovingTile ? tiles.Item1 : tiles.Item2;
                    cmdParallel.AddCommand(new CmdPrepareTileToRemove(theTile));
                }
                executor.AddCommand(cmdParallel);
            }

            var parameters = new MatchTilesParameters(level, tiles, onTilesMatched);
            // Queued after the prepare step, so the choreography gets the ordered pair and the
            // callback to run when the match finishes.
            executor.AddCommand(
                    new CmdInvokeUnityAction<MatchTilesParameters>(matchingController.PlayMatchChoreography, parameters)
            );
        }
    }
}
