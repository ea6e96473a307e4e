/*
 * Moves clue items one at a time toward their targets on the level grid, and completes the level
 * once every item sits on its target. On field activation it collects the ClueItem objects and the
 * level grid, subscribes to gameplay events and tries a first move. Each finished move comes back
 * as EvClueItemMoved or EvClueItemFreed and triggers the next attempt, so movement runs as a chain
 * of animations. It also broadcasts, for every item, the rectangle its path may cover. Field
 * deactivation clears the items and grid and drops the gameplay subscriptions.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Controllers
{
    /// <summary>
    /// Carries one obstacle rectangle per clue item, in the order FindObjectsOfType returned the
    /// items.
    /// </summary>
    public struct EvMarkFreeItemObstacles
    {
        public FreeItemObstacles[] freeItemObstacles;

        public EvMarkFreeItemObstacles(FreeItemObstacles[] freeItemObstacles)
        {
            this.freeItemObstacles = freeItemObstacles;
        }
    }

    public class FreeItemController: MechanicControllerBase
    {
        /// <summary>
        /// clueItems and grid are set together on field activation and cleared together on
        /// deactivation; null means there is no active field.
        /// </summary>
        private ClueItem[] clueItems;
        private Grid grid;
        private int clueItemsCount;
        private void OnEnable()
        {
            EventManager.Subscribe<EvFieldActivated>(OnFieldActivated);
            EventManager.Subscribe<EvDeactivateField>(OnDeactivateField);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvFieldActivated>(OnFieldActivated);
            EventManager.Unsubscribe<EvDeactivateField>(OnDeactivateField);
            UnsubscribeFromEvents();
            
        }

        void SubscribeToEvents()
        {
            EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Subscribe<EvClueItemMoved>(OnClueItemMoved);
            EventManager.Subscribe<EvClueItemFreed>(OnClueItemFreed);
            EventManager.Subscribe<EvPairsAdded>(OnPairsAdded);
        }

        private void UnsubscribeFromEvents()
        {
            
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Unsubscribe<EvClueItemMoved>(OnClueItemMoved);
            EventManager.Unsubscribe<EvClueItemFreed>(OnClueItemFreed);
            EventManager.Unsubscribe<EvPairsAdded>(OnPairsAdded);
        }
        /// <summary>
        /// The lookups come first because every handler subscribed next reads clueItems and grid.
        /// </summary>
        void OnFieldActivated(EvFieldActivated ev)
        {
            clueItems = FindObjectsOfType<ClueItem>();
            grid = FindObjectOfType<Level>().Grid;
            SubscribeToEvents();
            TryMoveClueItem();
            MarkFreeItemObstacles();
        }
        
        void OnPairsAdded(EvPairsAdded ev)
        {
            MarkFreeItemObstacles();
        }

        private void MarkFreeItemObstacles()
        {
            if (clueItems != null)
            {
                // Each rectangle spans both the item's cell and its target's cell. The corners are
                // widened by the item's width along Left and its height along Up, and the code
                // takes the componentwise minimum and maximum of the two shifted points.
                var freeItemObstacles =
                    clueItems.Select(clueItem => new FreeItemObstacles()
                    {
                        minCellCoord = VectorInt2.Min(((VectorInt2)clueItem.CellCoord) +
                                                      VectorInt2.Left * clueItem.Size.width,
                            ((VectorInt2)clueItem.target.CellCoord) + VectorInt2.Left * clueItem.Size.width),
                        maxCellCoord = VectorInt2.Max(((VectorInt2)clueItem.CellCoord) +
                                                      VectorInt2.Up * clueItem.Size.height,
                            ((VectorInt2)clueItem.target.CellCoord) + VectorInt2.Up * clueItem.Size.height)
                    }).ToArray();
                EventManager.Broadcast(new EvMarkFreeItemObstacles(freeItemObstacles));
            }
            
        }

        void OnDeactivateField(EvDeactivateField ev)
        {
            clueItems = null;
            grid = null;
            UnsubscribeFromEvents();
        }

        void OnTilesMatched(EvTilesMatched ev)
        {
            TryMoveClueItem();
        }
        void OnClueItemMoved(EvClueItemMoved ev)
        {
            TryMoveClueItem();
        }

        /// <summary>
        /// A freed item is taken out of the grid so it stops blocking the others. The remaining
        /// items then get another move attempt, and the goal is reported once every item's cell
        /// equals its target's.
        /// </summary>
        void OnClueItemFreed(EvClueItemFreed ev)
        {
            if (grid != null && clueItems != null)
            {
                grid.RemoveFromCells(ev.clueItem);
                TryMoveClueItem();
                if (clueItems.All(x => x.isFree))
                {
                    ScheduleComplete();
                }
            }
        }
        /// <summary>
        /// Asks the grid whether the rectangle just ahead of a one-cell step is free. Horizontal
        /// steps test EdgeSize and vertical steps test HorizontalEdgeSize. For Left and Up, the
        /// origin is shifted further by the item's width or height. Without a grid it returns
        /// false, so nothing moves after deactivation.
        /// </summary>
        bool LineIsFree(ClueItem clueItem, VectorInt3 coord, Direction direction)
        {
            if (grid == null)
            {
                return false;
            }
            var nextCoord = coord + (VectorInt3)direction;
            switch (direction)
            {
                case Direction.Left:
                    return grid.RectIsFree(nextCoord + VectorInt3.Left * clueItem.size.width, clueItem.EdgeSize);
                case Direction.Rigth:
                    return grid.RectIsFree(nextCoord, clueItem.EdgeSize);
                case Direction.Up:
                    return grid.RectIsFree(nextCoord + VectorInt3.Up * clueItem.size.height, clueItem.HorizontalEdgeSize);
                case Direction.Down:
                    return grid.RectIsFree(nextCoord, clueItem.HorizontalEdgeSize);
                default:
                    Debug.Log(("Unknown direction " + direction));
                    return false;
            }
        }
        /// <summary>
        /// Walks cell by cell from the item's cell toward its target and returns the furthest cell
        /// reached. That is the current cell when no step is possible.
        /// </summary>
        VectorInt3 GetFreePosition(ClueItem clueItem)
        {
            VectorInt3 curCoord = clueItem.CellCoord;
            var finishCoord = clueItem.target.CellCoord;
            Direction diagonalDirection = Direction.None;
            while (finishCoord != curCoord)
            {
                var diff = finishCoord - curCoord;
                Direction mainDirection = (Direction)diff;
                VectorInt3 nextCoord = curCoord + (VectorInt3) mainDirection;
                switch (mainDirection)
                {
                    case Direction.Left:
                    case Direction.Rigth:
                        // Zeroing the main axis leaves only the offset on the other axis, which
                        // becomes the secondary direction; None there means no sidestep is
                        // available.
                        diff.x = 0;
                        break;
                    case Direction.Up:
                    case Direction.Down:
                        diff.y = 0;
                        break;
                }

                Direction secondaryDirection = (Direction)diff;
                bool mainLineIsFree = LineIsFree(clueItem, curCoord, mainDirection);
                bool secondaryLineIsFree = secondaryDirection == Direction.None ||
                                           LineIsFree(clueItem, curCoord, secondaryDirection);

                // When the main line is blocked, the walk sidesteps along the secondary axis and
                // locks diagonalDirection to it. It stops if that side is blocked too, or if the
                // walk is already locked to another direction.
                if (!mainLineIsFree)
                {
                    if (secondaryLineIsFree && secondaryDirection != Direction.None &&
                        (diagonalDirection == Direction.None || diagonalDirection == secondaryDirection))
                    {
                        diagonalDirection = secondaryDirection;
                        nextCoord = curCoord + (VectorInt3)secondaryDirection;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // A free main line still ends the walk if an earlier sidestep locked a
                    // different direction, so the path never switches between sidestep directions.
                    // A blocked secondary line locks the walk to the main direction.
                    if (diagonalDirection != Direction.None && diagonalDirection != mainDirection)
                    {
                        break;
                    }
                    
                    if(!secondaryLineIsFree)
                    {
                        diagonalDirection = mainDirection;
                    }
                }
                curCoord = nextCoord;
            }
            return curCoord;
        }
        
        /// <summary>
        /// Moves at most one item per call. The first not-yet-free item whose free position differs
        /// from its cell is re-registered in the grid at that cell and animated there, and the loop
        /// stops. The animation's completion event calls this method again for the next step.
        /// </summary>
        private void TryMoveClueItem()
        {
            if (clueItems == null)
            {
                return;
            }

            bool diagonalMovementInvolved = false;
            foreach (var clueItem in clueItems)
            {
                if (!clueItem.isFree)
                {
                    var coord = GetFreePosition(clueItem);
                    if (coord != clueItem.CellCoord)
                    {
                        // Obstacle rectangles are rebroadcast only when the moved item was offset
                        // from its target on both axes.
                        if (clueItem.CellCoord.x != clueItem.target.CellCoord.x && clueItem.CellCoord.y != clueItem.target.CellCoord.y)
                        {
                            diagonalMovementInvolved = true;
                        }
                        grid.RemoveFromCells(clueItem);
                        clueItem.CellCoord = coord;
                        grid.AddToCells(clueItem);
                        clueItem.MoveToCellCoord();
                        break;
                    }
                }
            }

            if (diagonalMovementInvolved)
            {
                MarkFreeItemObstacles();
            }
        }
    }
}
