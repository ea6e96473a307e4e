/*
 * Asks listeners to get one tile ready for removal and reports when that is done. Execute
 * subscribes to EvTileReadyToRemove before it runs the synchronous SyncPrepareTileToRemove
 * broadcast, so a ready event raised while listeners handle the broadcast still reaches it. The
 * command completes at once if no listener asks to wait, or later when the ready event for its own
 * tile arrives. In both cases it notifies the executor.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Mechanics {
    /// <summary>
    /// Prepares tiles to remove
    /// </summary>
    public class CmdPrepareTileToRemove : ICommand {
        private readonly Tile tile;
        private Executor executor;

        public CmdPrepareTileToRemove(Tile tile) {
            this.tile = tile;
        }

        public void Execute(Executor executor) {
            this.executor = executor;

            EventManager.Subscribe<EvTileReadyToRemove>(OnTileReadyToRemove);

            // Completed is true unless some listener set needWaitEffect. When a listener asks to
            // wait, completion is left to OnTileReadyToRemove.
            Completed = !EventManager.SyncBroadcast(new SyncPrepareTileToRemove(tile)).needWaitEffect;
            if (Completed) {
                executor.ValidateCompletion();
            }
        }

        private void OnTileReadyToRemove(EvTileReadyToRemove ev) {
            // Ready events for other tiles are ignored, so several of these commands can run in
            // parallel, one per tile.
            if (ev.tile == tile) {
                Completed = true;
                executor.ValidateCompletion();
            }
        }

        public bool Completed { get; private set; }

        /// <summary>
        /// The handler stays subscribed until Dispose is called, even after the command has
        /// completed.
        /// </summary>
        public void Dispose() {
            EventManager.Unsubscribe<EvTileReadyToRemove>(OnTileReadyToRemove);
        }
    }
}
