/*
 * Owns the tiles of one level on the board and drives their lifecycle through EventManager events.
 * EvActivateField builds the level's tiles and assigns their options. EvShowTiles flies the tiles
 * in from outside the field; only when the last flight finishes does it subscribe the query
 * handlers and every FieldEventHandler and broadcast EvFieldActivated. EvLevelCompleted or
 * disabling the component destroys the tiles and drops those subscriptions. The tiles list is
 * filled and emptied only through EvTileOnFieldStateChanged, which also wires each tile's click to
 * the TileClickHandler created at activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Controllers;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using Assets.Scripts.Utils.Executor;
using JetBrains.Annotations;
using UnityEngine;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Controllers;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class Field : MonoBehaviour
    {
        /// <summary>
        /// Each handler receives this field in SubscribeToEvents once the tiles have appeared, and
        /// is unsubscribed together with the field's own gameplay subscriptions.
        /// </summary>
        public FieldEventHandler[] fieldEventHandlers =
        {
            new AddTilesHandler(),
            new ChangePairsOptionsHandler(),
            new FieldChecker(),
            new HighlightBlockedHandler(),
            new HintHandler(),
            new LightningHandler(),
            new ShuffleHandler(),
            new TimeBonusHandler()
        };
        [NotNull] public TileMatchingController matchingController;

        /// <summary>
        /// Kept in step with EvTileOnFieldStateChanged; Cleanup destroys the tiles' objects and
        /// empties it.
        /// </summary>
        private readonly List<Tile> tiles = new List<Tile>();

        /// <summary>
        /// Null before activation and after Cleanup; OnTileClick ignores clicks while it is null.
        /// </summary>
        [CanBeNull] private TileClickHandler tileClickHandlerOrNull;

        /// <summary>
        /// Blocks a second EvActivateField; only EvDeactivateField clears it, Cleanup does not.
        /// </summary>
        private bool activated;

        private Executor executor;

        public Level Level { get; set; }
        public List<Tile> Tiles => tiles;

        /// <summary>
        /// Reads through Level, so it throws once Cleanup has set Level to null.
        /// </summary>
        public Grid Grid => Level.Grid;
        /// <summary>
        /// The grid's largest cell coordinate scaled by the world size of one cell, set on
        /// activation.
        /// </summary>
        public Size3 FieldLocalSize { get; private set; }

        private void OnEnable()
        {
            // These six subscriptions last while the component is enabled; the gameplay ones are
            // added later in SubscribeToEvents.
            EventManager.Subscribe<EvActivateField>(OnActivateField);
            EventManager.Subscribe<EvShowTiles>(OnShowTiles);
            EventManager.Subscribe<EvMarkFreeItemObstacles>(OnMarkFreeItemObstacles);
            EventManager.Subscribe<EvDeactivateField>(OnDeactivateField);
            EventManager.Subscribe<EvTileOnFieldStateChanged>(OnTileOnFieldStateChanged);
            EventManager.Subscribe<SyncTileTopOverlapped>(OnSyncTileOverlappedOnTop);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvActivateField>(OnActivateField);
            EventManager.Unsubscribe<EvShowTiles>(OnShowTiles);
            EventManager.Unsubscribe<EvMarkFreeItemObstacles>(OnMarkFreeItemObstacles);
            EventManager.Unsubscribe<EvDeactivateField>(OnDeactivateField);
            EventManager.Unsubscribe<EvTileOnFieldStateChanged>(OnTileOnFieldStateChanged);
            EventManager.Unsubscribe<SyncTileTopOverlapped>(OnSyncTileOverlappedOnTop);
            UnsubscribeFromEvents();
            // A Cleanup after an earlier Cleanup finds an empty list and a null click handler, so
            // it does nothing.
            Cleanup();
        }

        private void OnActivateField(EvActivateField ev)
        {
            if (activated)
            {
                Debug.LogWarning("Field has been already activated");
                return;
            }
            activated = true;
            // Resets the shared static pairing counter that AddTilesHandler later moves downward.
            Tile.curPairingIndex = 0;

            ChapterModel chapterModel = ev.chapterModel;
            SharedLevelConfig sharedLevelConfig = ev.sharedLevelConfigOrNull;

            Level = ev.level;
            // When the query result or its list is null, CreateTiles gets a puzzle count of 0 and
            // no puzzle options are applied.
            SyncPuzzleTileOptions syncPuzzleTileOptions = EventManager.SyncBroadcast(new SyncPuzzleTileOptions());
            List<TileOption> puzzleTileOptions = syncPuzzleTileOptions?.puzzleTileOptions;
            Tuple2<Tile, Tile>[] pairs = Level.CreateTiles(puzzleTileOptions?.Count ?? 0, ev.attemptsCount,
                sharedLevelConfig, chapterModel);
            // A null result ends activation early: no options, no click handler and no
            // EvFieldActivationStarted, while activated stays set.
            if (pairs == null)
                return;
            FieldLocalSize = Vector3.Scale(Grid.MaxCellCoord, Level.cellWorldSize);

            ConsumableType tileSetType = EventManager.SyncBroadcast(new SyncCurrentTileSetType()).tileSetType;
            TileSet tileSet = GameplaySettings.Instance.GetTileSet(tileSetType);
            if (puzzleTileOptions != null)
            {
                InitTilesPuzzleOptions(pairs, puzzleTileOptions, tileSet);
            }

            foreach (Tile tile in Tiles)
            {
                // Puzzle options go first, then every tile's special behaviour, then the pair
                // options from the level's tile set prefab.
                tile.InitSpecialBehaviour(chapterModel, tileSet);
            }
            Level.tileSetPrefab.InitTilesPairOptions(tileSet, pairs, Level.fieldGenerationSettings.startPair,
                Level.fieldGenerationSettings.randomPairPossibility, sharedLevelConfig, Grid);

            // Created last, so clicks that arrive before this point are ignored by OnTileClick.
            tileClickHandlerOrNull = new TileClickHandler(matchingController);
            EventManager.Broadcast(new EvFieldActivationStarted(this));
        }

        /// <summary>
        /// Hands out the puzzle options in order to pairs in which both tiles are puzzle tiles, and
        /// both tiles share one option. Other pairs are skipped without using an option. For pairs
        /// normal, puzzle, puzzle, the second pair gets option 0 and the third gets option 1. There
        /// must be at least as many options as puzzle pairs, or the list index throws.
        /// </summary>
        public static void InitTilesPuzzleOptions(Tuple2<Tile, Tile>[] pairs, List<TileOption> puzzleTileOptions, TileSet tileSet)
        {
            int curPuzzleIndex = 0;
            foreach (Tuple2<Tile, Tile> pair in pairs)
            {
                if (pair.Item1.IsPuzzle && pair.Item2.IsPuzzle)
                {
                    TileOption tileOption = puzzleTileOptions[curPuzzleIndex];
                    pair.Item1.Init(tileOption, tileSet);
                    pair.Item2.Init(tileOption, tileSet);
                    curPuzzleIndex++;
                }
            }
        }

        private void OnShowTiles(EvShowTiles ev)
        {
            // Gameplay events are subscribed only when the fly-in completes, so the handlers and
            // queries stay inactive while tiles are still moving.
            ShowTiles(Tiles, () =>
            {
                SubscribeToEvents();
                EventManager.Broadcast(new EvFieldActivated(this));
            });
        }

        private void OnDeactivateField(EvDeactivateField ev)
        {
            // Only clears the guard; tiles and subscriptions remain until EvLevelCompleted or
            // OnDisable.
            activated = false;
        }

        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            if (!ev.failed && ev.keepLevelFeature)
            {
                // Sent before Cleanup, while the tiles and Level are still in place.
                EventManager.Broadcast(new EvMoveFieldLevelFeature());
            }

            Cleanup();
            UnsubscribeFromEvents();
        }

        private void Cleanup()
        {
            foreach (Tile tile in Tiles)
            {
                // Unity's overloaded bool check also skips tiles whose objects were already
                // destroyed.
                if (tile && tile.gameObject)
                {
                    tile.IsOnField = false;
                    Destroy(tile.gameObject);
                }
            }

            tiles.Clear();
            Level = null;

            if (tileClickHandlerOrNull != null)
            {
                tileClickHandlerOrNull.Dispose();
                tileClickHandlerOrNull = null;
            }
        }

        public IEnumerable<Tile> GetAvailableTiles()
        {
            // Deferred query over the live list, so each enumeration reflects the current tiles.
            return Tiles.Where(t => t.AvailableForMatch && t.Alive);
        }

        public IEnumerable<Tile> GetVisibleBlockedTiles()
        {
            // Alive tiles that cannot be matched yet and for which GetForwardTiles finds nothing.
            return Tiles.Where(t => !t.AvailableForMatch
                                         && t.Alive
                                         && !Grid.GetForwardTiles(t).Any());
        }

        public Tuple2<Tile, Tile> SelectCurrentMatchingPair(
            IEnumerable<Tile> allAvailableTiles, IEnumerable<Tile> blockedVisibleTiles)
        {
            // First looks for generated partners. Pairing indexes 2k and 2k+1 share key k, so
            // indexes 6 and 7 both give 3. If no such pair exists, any two tiles with the same
            // TypeId are accepted.
            Tuple2<Tile, Tile> pair =
                Grid.SelectCurrentMatchingPair(
                    allAvailableTiles,
                    blockedVisibleTiles,
                    t => t.pairingInfo.pairingIndex / 2);
            if (pair == null)
            {
                pair = Grid.SelectCurrentMatchingPair(
                    allAvailableTiles,
                    blockedVisibleTiles,
                    t => t.TypeId);
            }
            return pair;
        }

        /// <summary>
        /// Called only from the fly-in completion; undone by UnsubscribeFromEvents on level
        /// completion or disable.
        /// </summary>
        private void SubscribeToEvents()
        {
            EventManager.Subscribe<SyncTilesAroundCount>(OnSyncTilesAroundCount);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Subscribe<SyncTilesCount>(OnSyncTilesCount);
            foreach (FieldEventHandler fieldEventHandler in fieldEventHandlers)
            {
                fieldEventHandler.SubscribeToEvents(this);
            }
        }

        private void UnsubscribeFromEvents()
        {
            EventManager.Unsubscribe<SyncTilesAroundCount>(OnSyncTilesAroundCount);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Unsubscribe<SyncTilesCount>(OnSyncTilesCount);
            foreach (FieldEventHandler fieldEventHandler in fieldEventHandlers)
            {
                fieldEventHandler.UnsubscribeFromEvents();
            }
        }

        private void OnMarkFreeItemObstacles(EvMarkFreeItemObstacles ev)
        {
            foreach (Tile tile in Tiles)
            {
                // A tile is an obstacle when its cell falls strictly inside some region. The
                // region is widened by the tile's width past the upper x bound and by its height
                // below the lower y bound. With integer cells, min (2,5), max (6,9) and a 2 by 2
                // tile, x from 3 to 7 and y from 4 to 8 qualify. Every tile is recomputed, so
                // tiles outside all regions are reset to false.
                tile.Obstacle = ev.freeItemObstacles.Any(freeItemObstacles => tile.CellCoord.x > freeItemObstacles.minCellCoord.x
                                                                              && tile.CellCoord.x < freeItemObstacles.maxCellCoord.x + tile.Size.width
                                                                              && tile.CellCoord.y > freeItemObstacles.minCellCoord.y - tile.Size.height
                                                                              && tile.CellCoord.y < freeItemObstacles.maxCellCoord.y);
            }
        }

        private void OnSyncTilesCount(SyncTilesCount ev)
        {
            ev.tilesCount = Tiles.Count;
        }

        private void OnSyncTilesAroundCount(SyncTilesAroundCount ev)
        {
            ev.count = Grid.GetTilesCountAroundFlatDirections(ev.cellCoord);
        }

        private void OnSyncTileOverlappedOnTop(SyncTileTopOverlapped ev)
        {
            ev.overlapped = Grid.TileIsTopOverlapped(ev.tile);
        }

        private void ShowTiles(List<Tile> tiles, Action actionOnComplete)
        {
            // An empty list completes at once, so the gameplay subscriptions still happen.
            if (!tiles.Any())
            {
                actionOnComplete?.Invoke();
                return;
            }

            EventManager.Broadcast(new EvPlaySound(Sound.GameFieldTilesAppearEffect));
            VectorInt3 fieldCenter = Grid.MaxCellCoord / 2;
            fieldCenter.z = 0;
            // Tiles nearest the centre cell, taken on layer 0, are ordered first and start first.
            Tile[] tilesArray =
                tiles.OrderBy(t => (t.CellCoord - fieldCenter).sqrMagnitude)
                    .ToArray();
            // Base start distance: the larger cell side times the configured multiplier.
            float distanceMagnitudeMin = Mathf.Max(Level.cellWorldSize.width, Level.cellWorldSize.height) *
                GameplaySettings.Instance.appearOffsetMultiplier;
            // Drawn once, so every tile's path bends to the same side by the same factor.
            float curveOffset = GameplaySettings.Instance.appearCurveDispersion * UnityEngine.Random.Range(-1f, 1f);
            TrajectoryParameters trajectoryParameters = GameplaySettings.Instance.appearParameters;
            // The delay between tiles as a fraction of one flight's duration; each later tile
            // starts that much farther out. With interval 50 and duration 500 the factor is 0.1,
            // so tile 10 starts at twice the base distance.
            float appearIntervalTimeMul = GameplaySettings.Instance.appearInterval /
                GameplaySettings.Instance.appearParameters.duration;
            Vector3 fieldLocalCenter = Level.ToLocalCoord(Grid.MaxCellCoord / 2);
            for (int i = 0; i < tilesArray.Length; i++)
            {
                Tile tile = tilesArray[i];
                tile.Appeared = true;
                Vector2 distance = tile.transform.localPosition - fieldLocalCenter;
                // A tile at or near the centre has no usable direction. It gets a nudge of (s, 2 -
                // s), with s random in [0, 2), before normalising.
                if (distance.sqrMagnitude < 1)
                {
                    float sign = 2 * UnityEngine.Random.value;
                    distance += new Vector2(sign, 2 - sign);
                }

                distance = distance.normalized * (distanceMagnitudeMin * (1 + i * appearIntervalTimeMul));
                // A random stretch on each axis, so the starting points do not all lie on one
                // ring.
                Vector2 dispersion = GameplaySettings.Instance.appearOffsetDispersion * UnityEngine.Random.insideUnitCircle;
                distance.x *= (1 + dispersion.x);
                distance.y *= (1 + dispersion.y);
                Vector3 offsetedStart = tile.transform.localPosition + (Vector3)distance;
                // Perpendicular to the offset and scaled by the shared curve factor; added to the
                // end point, it becomes the curve point passed to MoveTo.
                Vector3 curveOffsetPoint = new Vector3(-distance.y, distance.x);
                curveOffsetPoint *= curveOffset;
                Vector3 endPoint = tile.transform.localPosition;
                // The tile is placed at its start before MoveTo, and each flight is delayed by its
                // index times the interval.
                tile.transform.localPosition = offsetedStart;
                tile.MoveTo(TimerType.UnityGraphic, endPoint + curveOffsetPoint, endPoint,
                    tile.transform.localScale, trajectoryParameters, (int)(i * GameplaySettings.Instance.appearInterval));
            }

            // The last tile has the longest delay, so completion of its trajectory fires the
            // callback; if it has no trajectory, the callback runs at once.
            TrajectoryBase lastTrajectory = tilesArray.Last().trajectoryOrNull;
            if (lastTrajectory != null)
            {
                lastTrajectory.onComplete += () => actionOnComplete?.Invoke();
            }
            else
            {
                actionOnComplete?.Invoke();
            }
        }

        private void OnTileClick(Tile tile)
        {
            // Clicks are ignored before activation, after Cleanup, on tiles that are not alive,
            // and while player input is locked.
            if (tileClickHandlerOrNull != null && tile.Alive
                && !EventManager.SyncBroadcast(new SyncModeState(Mode.PlayerInputLocked)).enabled)
            {
                // Unmatchable tiles, and toggles the handler rejects, make the tile shake.
                if (!tile.AvailableForMatch || !tileClickHandlerOrNull.ToggleTile(Level, tile))
                    tile.Shake();
            }
        }

        public void OnTileOnFieldStateChanged(EvTileOnFieldStateChanged ev)
        {
            // Adding a tile subscribes to its click and removing it unsubscribes, so removed tiles
            // no longer reach OnTileClick.
            if (ev.isOnField)
            {
                tiles.Add(ev.tile);
                ev.tile.OnClick += OnTileClick;
            }
            else
            {
                tiles.Remove(ev.tile);
                ev.tile.OnClick -= OnTileClick;
            }
        }
    }
}
