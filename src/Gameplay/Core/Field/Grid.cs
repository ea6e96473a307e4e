/*
 * Keeps a 3D occupancy array of cells, each holding a reference to the field object covering it,
 * and answers tile-layout queries against it. AddToCells and RemoveFromCells write an object's
 * reference into, or null out, every cell of its box. The query methods then read the same array,
 * for example to find free cells above, beside or below tiles. All reads and writes pass through
 * IsCellValid, so out-of-range coordinates read as empty and are never written.
 */
using Assets.Scripts.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class Grid
    {
        public VectorInt3 MinCellCoord { get; private set; }
        public VectorInt3 MaxCellCoord { get; private set; }

        /// <summary>
        /// Array dimensions in cells; IsCellValid checks coordinates against this, not against
        /// MinCellCoord and MaxCellCoord.
        /// </summary>
        private readonly SizeInt3 fieldCellSize;

        /// <summary>
        /// A multi-cell object is stored by reference in every cell it covers, so the Distinct
        /// calls in the query methods collapse it back to one entry.
        /// </summary>
        private readonly FieldObject[,,] cells;

        public Grid(SizeInt3 fieldSize, SizeInt3 tileSize)
        {
            fieldCellSize = VectorInt3.Scale(fieldSize, tileSize);
            MinCellCoord = VectorInt3.Right * tileSize.width + VectorInt3.Left;
            MaxCellCoord = VectorInt3.Scale(fieldSize - VectorInt3.UpForward, tileSize) + VectorInt3.Left;

            cells = new FieldObject[fieldCellSize.width, fieldCellSize.height, fieldCellSize.depth];
        }

        public void Clear()
        {
            // Nulls every cell but leaves IsOnField set on the objects that were in the grid.
            Array.Clear(cells, 0, cells.Length);
        }

        public void AddToCells(FieldObject fieldObject)
        {
            fieldObject.IsOnField = true;

            var fieldObjectCellCoords = GetFieldObjectCellCoords(fieldObject);

            foreach (var cellCoord in fieldObjectCellCoords)
            {
                // Any existing occupant is overwritten without a check, and cells outside the
                // array are skipped silently.
                SetFieldObject(fieldObject, cellCoord);
            }
        }

        public void RemoveFromCells(FieldObject fieldObject)
        {
            fieldObject.IsOnField = false;

            // Cells are computed from the object's current CellCoord and Size, so call this before
            // changing either; otherwise the old cells keep a stale reference.
            var fieldObjectCellCoords = GetFieldObjectCellCoords(fieldObject);

            foreach (var cellCoord in fieldObjectCellCoords)
            {
                SetFieldObject(null, cellCoord);
            }
        }

        public Tile[] GetLeftTiles(Tile tile)
        {
            // The left side is reached by stepping a whole tile size, while the right side steps
            // one unit from the tile's own coordinate; both scan only the edge-sized box.
            return GetTiles(tile.CellCoord + VectorInt3.Scale(VectorInt3.Left, tile.Size), tile.EdgeSize);
        }

        public Tile[] GetRightTiles(Tile tile)
        {
            return GetTiles(tile.CellCoord + VectorInt3.Right, tile.EdgeSize);
        }

        public Tile[] GetBackwardTiles(Tile tile)
        {
            return GetTiles(tile.CellCoord + VectorInt3.Backward, tile.Size);
        }

        public Tile[] GetForwardTiles(Tile tile)
        {
            return GetTiles(tile.CellCoord + VectorInt3.Forward * tile.Size.depth, tile.Size);
        }

        public FieldObject[] GetPileFieldObjects(VectorInt2 cell, SizeInt3 tileSize)
        {
            // Covers the tile footprint through the entire depth of the field, so it returns the
            // whole stack at that spot.
            return GetFieldObjects(cell, new VectorInt3(tileSize.width, tileSize.height, fieldCellSize.depth));
        }

        public bool IsSpaceExistsBetweenTiles(Tile t1, Tile t2)
        {
            // Tiles on different layers are always treated as having space between them.
            if (t1.CellCoord.z != t2.CellCoord.z)
            {
                return true;
            }

            int x1 = t1.CellCoord.x;
            int x2 = t2.CellCoord.x;
            
            int y1 = t1.CellCoord.y;
            int y2 = t2.CellCoord.y;

            int z = t1.CellCoord.z;

            // Scans each x column between the two tiles over a y span that reaches t1's height
            // past the larger y; one column with no tile is enough to report a gap.
            for (int x = Math.Min(x1, x2); x <= Math.Max(x1, x2); x++)
            {
                bool columnIsFree = true;

                for (int y = Math.Min(y1, y2); y <= Math.Max(y1, y2) + t1.Size.height; y++)
                {
                    VectorInt3 coord = new VectorInt3(x, y, z);

                    if (GetTile(coord) != null)
                    {
                        columnIsFree = false;
                    }
                }

                if (columnIsFree)
                {
                    return true;
                }

            }

            return false;
        }

        public bool RectIsFree(VectorInt3 cell, SizeInt3 size)
        {
            // Only the start cell is bounds-checked: an invalid start counts as free, and invalid
            // cells inside the box read as null, so they also count as free.
            if (!IsCellValid(cell))
            {
                return true;
            }

            var range = GetCellCoordsRange(cell, size);

            return range.All(coord => GetFieldObject(coord) == null);
        }

        public bool RectIsTileFree(VectorInt3 cell, SizeInt3 size)
        {
            if (!IsCellValid(cell))
            {
                return true;
            }

            var range = GetCellCoordsRange(cell, size);

            return range.All(coord => GetTile(coord) == null);
        }

        public bool CanGetTile(Tile tile)
        {
            return RectIsFree(tile.CellCoord + VectorInt3.Forward, tile.Size) && TileHasFreeEdges(tile.CellCoord);
        }

        /// <summary>
        /// True only when every cell of the box above the tile holds an object, whereas
        /// TileIsTopOverlapped needs just one; both return false when the cell above is outside the
        /// grid.
        /// </summary>
        public bool TileIsTopBlocked(Tile tile)
        {
            var cell = tile.CellCoord + VectorInt3.Forward;

            if (!IsCellValid(cell))
            {
                return false;
            }

            var range = GetCellCoordsRange(cell, tile.Size);

            return range.All(coord => GetFieldObject(coord) != null);
        }

        public bool TileIsTopOverlapped(Tile tile)
        {
            var cell = tile.CellCoord + VectorInt3.Forward;

            if (!IsCellValid(cell))
            {
                return false;
            }

            var range = GetCellCoordsRange(cell, tile.Size);

            return range.Any(coord => GetFieldObject(coord) != null);
        }

        public bool TilesCellsIntersectsOrConnects(VectorInt3 cell1, VectorInt3 cell2, SizeInt3 tileSize)
        {
            // Width is doubled on both sides, so tiles count as connected with an x gap of up to
            // twice the width, minus one. With width 2, height 2 and depth 1, (0,0,0) against
            // (3,0,0) gives 0<7 and 4>3, so true; against (4,0,0), 4>4 fails.
            return
                cell1.x < cell2.x + 2 * tileSize.width && cell1.x + 2 * tileSize.width > cell2.x &&
                cell1.y < cell2.y + tileSize.height && cell1.y + tileSize.height > cell2.y &&
                cell1.z < cell2.z + tileSize.depth && cell1.z + tileSize.depth > cell2.z;
        }

        public List<VectorInt3> GetFreeCells(IEnumerable<Tile> tiles)
        {
            List<VectorInt3> result = new List<VectorInt3>();

            foreach (var tile in tiles)
            {
                // A tile whose cell above can hold a tile-sized object with a free edge adds only
                // that cell. Only tiles on layer 0 then try their flat neighbours, which unlike
                // the cells above are checked for duplicates.
                var middleCell = tile.CellCoord;
                var middleAboveCell = middleCell + VectorInt3.Forward;
                
                if (CanPlaceFieldObject(middleAboveCell, tile.Size) && TileHasFreeEdges(middleAboveCell))
                {
                    result.Add(middleCell + VectorInt3.Forward);
                    continue;
                }

                if (middleCell.z != 0)
                {
                    continue;
                }

                foreach (var direction in VectorInt3.FlatDirections)
                {
                    var flatCell = tile.CellCoord + VectorInt3.Scale(direction, tile.Size);

                    if (!result.Contains(flatCell) && CanPlaceFieldObject(flatCell, tile.Size) && TileHasFreeEdges(flatCell))
                    {
                        result.Add(flatCell);
                    }
                }
            }

            return result;
        }

        public List<Tile> GetTilesAround(VectorInt3 cell, SizeInt3 tileSize)
        {
            List<Tile> adjacentTiles = new List<Tile>();

            foreach (var direction in VectorInt3.FlatDirectionsAround)
            {
                var toCell = cell + VectorInt3.Scale(tileSize, direction);

                // Scans down from the top layer and keeps the first tile found, so each direction
                // yields at most the highest tile in that column.
                for (int z = MaxCellCoord.z; z >= 0; z--)
                {
                    VectorInt3 adjacentTileCell = new VectorInt3(toCell.x, toCell.y, z);
                    var adjacentTile = GetTile(adjacentTileCell);

                    if (adjacentTile)
                    {
                        if (!adjacentTiles.Contains(adjacentTile))
                        {
                            adjacentTiles.Add(adjacentTile);
                        }
                        break;
                    }
                }
            }

            return adjacentTiles;
        }

        public bool IsTilesNear(VectorInt3 tile1, VectorInt3 tile2) 
        {
            // Uses the static Tile.tileSize rather than a per-tile size; the layer difference must
            // be under the depth, and the x and y offsets may equal the size.
            if (Mathf.Abs(tile1.z - tile2.z) >= Tile.tileSize.depth)
            {
                return false;
            }

            return Mathf.Abs(tile1.x - tile2.x) <= Tile.tileSize.width && Mathf.Abs(tile1.y - tile2.y) <= Tile.tileSize.height;
        }

        public IEnumerable<Tile> GetTilesAroundFlatDirections(VectorInt3 cell)
        {
            // Distinct removes a multi-cell tile reached from several directions; IsTilesNear
            // drops hits that are too far off.
            return VectorInt3.FlatDirectionsAround.Select(dir => GetTile(cell + VectorInt3.Scale(Tile.tileSize, dir))).Where(t => t != null && IsTilesNear(cell, t.CellCoord)).Distinct();
        }

        public int GetTilesCountAroundFlatDirections(VectorInt3 cell)
        {
            return GetTilesAroundFlatDirections(cell).Count();
        }

        public Tuple2<Tile, Tile> SelectCurrentMatchingPair(IEnumerable<Tile> allAvailableTiles, IEnumerable<Tile> blockedVisibleTiles, Func<Tile, int> matchingParameter)
        {
            // First choice: two tiles that share a key among the available ones, taken from the
            // first group with at least two after Shuffle.
            IGrouping<int, Tile>[] idGroups = allAvailableTiles.GroupBy(matchingParameter).Where(x => x.Count() >= 2).ToArray();

            if (idGroups.Any())
            {
                Tile[] pair = idGroups.First().Shuffle().Take(2).ToArray();

                return new Tuple2<Tile, Tile>(pair[0], pair[1]);
            }

            foreach (var tile in allAvailableTiles)
            {
                // Otherwise each available tile looks beneath itself for a same-key tile that has
                // the same x,y position, or whose forward neighbours are empty or only this tile,
                // so taking the upper tile would leave the match exposed.
                Tile match = GetBackwardTiles(tile).FirstOrDefault(t => matchingParameter(t) == matchingParameter(tile) && ((VectorInt2)t.CellCoord == (VectorInt2)tile.CellCoord || GetForwardTiles(t).All(ft => ft == null || ft == tile)));

                if (match != null)
                {
                    return new Tuple2<Tile, Tile>(tile, match);
                }

                if (blockedVisibleTiles != null)
                {
                    // Last resort pairs the tile with any same-key blocked visible tile. Returns
                    // null if no pair exists; allAvailableTiles is enumerated more than once, so
                    // it should be a stable collection.
                    match = blockedVisibleTiles.FirstOrDefault(t => matchingParameter(t) == matchingParameter(tile));

                    if (match != null)
                    {
                        return new Tuple2<Tile, Tile>(tile, match);
                    }
                }
            }

            return null;
        }

        private bool IsCellValid(VectorInt3 cell)
        {
            return cell.x >= 0 && cell.x < fieldCellSize.width && cell.y >= 0 && cell.y < fieldCellSize.height && cell.z >= 0 && cell.z < fieldCellSize.depth;
        }

        private void SetFieldObject(FieldObject fieldObject, VectorInt3 cell)
        {
            if (!IsCellValid(cell))
            {
                return;
            }

            cells[cell.x, cell.y, cell.z] = fieldObject;
        }

        private FieldObject GetFieldObject(VectorInt3 cell)
        {
            return !IsCellValid(cell) ? null : cells[cell.x, cell.y, cell.z];
        }

        private Tile GetTile(VectorInt3 cell)
        {
            // Returns null both for empty cells and for cells held by a non-Tile field object.
            return GetFieldObject(cell) as Tile;
        }

        private static IEnumerable<VectorInt3> GetCellCoordsRange(VectorInt3 cellCoord, SizeInt3 size)
        {
            return VectorInt3.Range(cellCoord, cellCoord + VectorInt3.Scale(size, VectorInt3.LeftUpForward), VectorInt3.LeftUpForward);
        }

        private static IEnumerable<VectorInt3> GetFieldObjectCellCoords(FieldObject fieldObject)
        {
            return GetCellCoordsRange(fieldObject.CellCoord, fieldObject.Size);
        }

        private FieldObject[] GetFieldObjects(VectorInt3 cell, SizeInt3 size)
        {
            var cells = GetCellCoordsRange(cell, size);

            // The implicit bool conversion of Unity objects drops nulls and destroyed objects
            // before Distinct.
            return cells.Select(GetFieldObject).Where(t => t).Distinct().ToArray();
        }

        private Tile[] GetTiles(VectorInt3 cell, SizeInt3 size)
        {
            var cells = GetCellCoordsRange(cell, size);

            return cells.Select(GetTile).Where(t => t).Distinct().ToArray();
        }

        private bool TileHasFreeEdges(VectorInt3 cell)
        {
            // One free side is enough; it uses the static tile sizes regardless of the tile being
            // checked.
            return RectIsTileFree(cell + VectorInt3.Scale(VectorInt3.Left, Tile.tileSize), Tile.tileEdgeSize) || RectIsTileFree(cell + VectorInt3.Right, Tile.tileEdgeSize);
        }

        private bool CanPlaceFieldObject(VectorInt3 cell, SizeInt3 size)
        {
            var range = GetCellCoordsRange(cell, size);

            // Unlike RectIsFree, every cell of the box must lie inside the grid, so placements
            // that hang over the edge are rejected.
            return range.All(coord => IsCellValid(coord) && GetFieldObject(coord) == null);
        }
    }
}
