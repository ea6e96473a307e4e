/*
 * Reassigns the field's alive tiles to a freshly generated pair layout and animates every tile out
 * from the field centre and back into its new cell. OnEvent checks that each tile type occurs an
 * even number of times, resets pairing info and asks the level's GeneratePairs for a layout. It
 * records each generated slot's cell, blocked flags and pairing info, then clears the level,
 * re-registers features and places tiles pair by pair. A game-logic timer covering both animation
 * phases acts as the power-up cooldown: OnSyncPowerUpCooldown reports it and OnComplete ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Effects;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Story;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public class ShuffleHandler : FieldEventHandler<SyncShuffle>
    {
        /// <summary>
        /// Copies the placement data of one tile so it stays available after that tile object is
        /// moved elsewhere by the shuffle.
        /// </summary>
        private class ShuffleTileInfo
        {
            public readonly VectorInt3 cellCoord;
            public readonly bool blocked;
            public readonly bool topBlocked;
            public readonly bool obstacle;
            public readonly PairingInfo pairingInfo;

            public ShuffleTileInfo(Tile tile)
            {
                // A null or destroyed tile leaves every field at its default: a zero coordinate,
                // false flags and a null pairingInfo.
                if (tile)
                {
                    cellCoord = tile.CellCoord;
                    blocked = tile.Blocked;
                    topBlocked = tile.TopBlocked;
                    obstacle = tile.Obstacle;
                    pairingInfo = tile.pairingInfo;
                }
            }
        }

        /// <summary>
        /// Non-null exactly while a shuffle animation is running, and that is what the cooldown
        /// sync reports.
        /// </summary>
        private Timer activityTimer;

        public ShuffleHandler()
        {
        }

        public override void SubscribeToEvents(Field field)
        {
            base.SubscribeToEvents(field);
            EventManager.Subscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventManager.Unsubscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);

            // The timer is also cleared here, so a cooldown query after unsubscribing finds no
            // active shuffle.
            if (activityTimer != null)
            {
                activityTimer.Dispose();
                activityTimer = null;
            }
        }

        private void OnSyncPowerUpCooldown(SyncPowerUpCooldown ev)
        {
            if (ev.powerUpType == ConsumableType.Shuffle)
            {
                // The cooldown is all or nothing: progress is 1 while a shuffle runs and 0
                // otherwise, with no values in between.
                ev.cooldown = activityTimer != null;
                ev.progress = activityTimer == null ? 0f : 1f;
            }
        }

        protected override void OnEvent(SyncShuffle ev)
        {
            // With no alive tiles the handler returns without setting ev.executed.
            if (!@field.Tiles.Any(t => t && t.Alive))
            {
                return;
            }
            
            // A LinkedList is used because GetFirstTileForShuffle and GetSecondTileForShuffle
            // remove each tile once it has been assigned to a slot.
            var tiles = new LinkedList<Tile>(@field.Tiles.Where(t => t && t.Alive));

            // Every type must form complete pairs; for example, three alive tiles of one TypeId
            // make the shuffle fail with executed set to false.
            if (tiles.GroupBy(t => t.TypeId).Any(t => t.Count() % 2 != 0))
            {
                Debug.LogError("Field contains unpaired tiles");
                ev.executed = false;
                return;
            }

            // Builds the bounding box of the tiles' local positions and resets their pairing info
            // in the same pass; if x spans 0 to 10, the centre x is 5.
            Vector3 min = tiles.First().transform.localPosition;
            Vector3 max = tiles.First().transform.localPosition;
            foreach (var t in tiles)
            {
                t.pairingInfo.Reset();
                min = Vector3.Min(t.transform.localPosition, min);
                max = Vector3.Max(t.transform.localPosition, max);
            }

            var center = (max + min)/2f;
            var newPairs = @field.Level.GeneratePairs(tiles,
                new SharedSpecialTilesConfig(tiles), 0);
            if (newPairs == null)
            {
                return;
            }

            // ToArray reads the slot data before Level.Clear runs, so the infos describe the
            // generated layout rather than the cleared state. The pair order is also shuffled.
            var shufflePairsInfo = newPairs
                .Select(p => new Tuple2<ShuffleTileInfo, ShuffleTileInfo>(new ShuffleTileInfo(p.Item1), new ShuffleTileInfo(p.Item2)))
                .Shuffle()
                .ToArray();

            @field.Level.Clear();

            // Features are put back into the grid cells first, and then each tile is added through
            // UpdateTile.
            foreach (var fieldObject in @field.Level.features)
            {
                @field.Grid.AddToCells(fieldObject);
            }
            
            // Each pair takes two tiles out of the list, so the even-count check above lets the
            // pairs use up the list.
            foreach (var shufflePairInfo in shufflePairsInfo)
            {
                InitPairForShuffle(tiles, shufflePairInfo);
            }

            // The larger field dimension sets how far tiles are thrown outward.
            var layerSize = Mathf.Max(@field.FieldLocalSize.width, @field.FieldLocalSize.height);
            // This loops over @field.Tiles rather than the local list, because InitPairForShuffle
            // has already emptied that list.
            foreach (var tile in @field.Tiles)
            {
                Shuffle(tile, center, layerSize);
            }

            // The cooldown lasts exactly as long as the outward phase plus the return phase.
            activityTimer = new Timer(TimerType.GameLogic, GameplaySettings.Instance.shuffleParametersAway.duration + GameplaySettings.Instance.shuffleParametersBack.duration, OnComplete, null);

            var effectPlayer = @field.Level.gameObject.AddComponent<ParticleEffectPlayer>();
            effectPlayer.Init(GameplaySettings.Instance.shuffleEffectPrefab, @field.Level.transform, center + Level.tileUnityEffectOffset);
            ev.executed = true;

            EventManager.Broadcast(new EvPowerUpCooldownStart(ConsumableType.Shuffle));
        }

        private void OnComplete()
        {
            EventManager.Broadcast(new EvPowerUpCooldownComplete(ConsumableType.Shuffle));
            activityTimer = null;
        }

        /// <summary>
        /// Phase one throws the tile away from the centre by diff·layerSize·(1 to 1.3)/(|diff|²+1).
        /// For example, diff (3,4), layerSize 10 and a random value of 0 give a factor of 10/26, so
        /// the push is about (1.15,1.54). Far tiles therefore move less than tiles near the centre.
        /// </summary>
        private void Shuffle(Tile tile, Vector3 center, float layerSize)
        {
            Vector2 diff = tile.transform.localPosition - center;
            float sqrMag = diff.sqrMagnitude;
            // Tiles within one unit of the centre, including one exactly on it where diff is zero,
            // get a nudge of (x, 2−x) with x in [0,2]; for x = 0.5 that is (0.5,1.5). This keeps
            // the push direction from being zero.
            if (sqrMag < 1)
            {
                var x = 2*UnityEngine.Random.value;
                diff += new Vector2(x, 2 - x);
                sqrMag = diff.sqrMagnitude;
            }
            diff *= layerSize*(1 + 0.3f * UnityEngine.Random.value) / (sqrMag + 1);
            var newPosition = tile.transform.localPosition + (Vector3) diff;
            // ortShift is diff rotated 90° and has the same length. It displaces the first
            // position passed to MoveTo sideways, the same slot that receives the curved midpoint
            // in the return move.
            var ortShift = new Vector3(-diff.y, diff.x);
            tile.MoveTo(
                TimerType.GameGraphic,
                newPosition + ortShift,
                newPosition,
                tile.transform.localScale,
                GameplaySettings.Instance.shuffleParametersAway,
                0,
                () =>
                {
                    // The tile is reparented with its world position kept. ComputeLocalPosition
                    // then gives the target for the cell that MoveToCell already assigned.
                    tile.transform.SetParent(@field.Level.transform, true);
                    newPosition = tile.ComputeLocalPosition();
                    diff = newPosition - tile.transform.localPosition;
                    ortShift = new Vector3(-diff.y, diff.x);
                    // The return arc bends through the midpoint shifted sideways, and its depth is
                    // pinned to the target z.
                    var middle = (tile.transform.localPosition + newPosition)/2 + ortShift;
                    middle.z = newPosition.z;
                    // Blocked-state listeners and OnShuffle are notified while the tile is still
                    // away, before it flies back.
                    EventManager.Broadcast(new EvTileBlockedStateChanged(tile));
                    tile.OnShuffle?.Invoke(tile);
                    tile.MoveTo(
                        TimerType.GameGraphic,
                        middle,
                        newPosition,
                        tile.transform.localScale,
                        GameplaySettings.Instance.shuffleParametersBack,
                        0,
                        () => tile.SetupWorldPosition());
                });
        }

        /// <summary>
        /// Places the tile in the recorded cell with the recorded flags and pairing info, then
        /// registers it in the grid.
        /// </summary>
        private void UpdateTile(Tile tile, ShuffleTileInfo tileInfo)
        {
            tile.MoveToCell(tileInfo.cellCoord, tileInfo.blocked, tileInfo.topBlocked, tileInfo.obstacle, tileInfo.pairingInfo);
            @field.Grid.AddToCells(tile);
        }

        /// <summary>
        /// For an unlocked slot this picks the first unlocked tile that is not already in that
        /// cell; for a locked slot it picks the first locked tile. Otherwise it falls back to any
        /// tile outside the cell and sets a LockedTile's TurnsLeft to 0. The chosen tile is removed
        /// from the list so it cannot be used twice.
        /// </summary>
        private static Tile GetFirstTileForShuffle(ICollection<Tile> tiles, ShuffleTileInfo shuffleTileInfo)
        {
            Tile tile = shuffleTileInfo.pairingInfo.TileType != TileType.Locked
                ? tiles.FirstOrDefault(t => t.CellCoord != shuffleTileInfo.cellCoord && t.TileType != TileType.Locked)
                : tiles.FirstOrDefault(t => t.TileType == TileType.Locked);
            if (!tile)
            {
                tile = tiles.First(t => t.CellCoord != shuffleTileInfo.cellCoord);
                LockedTile lockedTile = tile.GetComponent<LockedTile>();
                if (lockedTile)
                {
                    lockedTile.TurnsLeft = 0;
                }
            }

            tiles.Remove(tile);
            return tile;
        }

        /// <summary>
        /// The tile must share the first tile's TypeId so the pair stays matchable. A tile whose
        /// lock state matches the slot is preferred; otherwise any tile of that type is taken and
        /// any LockedTile on it gets TurnsLeft set to 0.
        /// </summary>
        private static Tile GetSecondTileForShuffle(ICollection<Tile> tiles, int tileTypeId, ShuffleTileInfo shuffleTileInfo)
        {
            Tile tile = shuffleTileInfo.pairingInfo.TileType != TileType.Locked
                ? tiles.FirstOrDefault(t => t.TypeId == tileTypeId && t.TileType != TileType.Locked)
                : tiles.FirstOrDefault(t => t.TypeId == tileTypeId && t.TileType == TileType.Locked);
            if (!tile)
            {
                tile = tiles.FirstOrDefault(t => t.TypeId == tileTypeId);
                if (tile)
                {
                    LockedTile lockedTile = tile.GetComponent<LockedTile>();
                    if (lockedTile)
                    {
                        lockedTile.TurnsLeft = 0;
                    }
                }
            }

            tiles.Remove(tile);
            return tile;
        }
        
        private void InitPairForShuffle(ICollection<Tile> tiles, Tuple2<ShuffleTileInfo, ShuffleTileInfo> shufflePairInfo)
        {
            // When the second slot is locked the two slots are swapped, so a locked slot is always
            // filled first and can claim a locked tile. Its partner is then chosen by type.
            var secondIsLocked = shufflePairInfo.Item2.pairingInfo.TileType == TileType.Locked;
            var firstShuffleTileInfo = secondIsLocked ? shufflePairInfo.Item2 : shufflePairInfo.Item1;
            var secondShuffleTileInfo = secondIsLocked ? shufflePairInfo.Item1 : shufflePairInfo.Item2;

            Tile tileFirst = GetFirstTileForShuffle(tiles, firstShuffleTileInfo);
            Tile tileSecond = GetSecondTileForShuffle(tiles, tileFirst.TypeId, secondShuffleTileInfo);

            UpdateTile(tileFirst, firstShuffleTileInfo);
            UpdateTile(tileSecond, secondShuffleTileInfo);
        }
    }
}
