/*
 * Handles EvAddPairs by placing up to the requested number of new tile pairs on random free cells.
 * Each pair gets an option from the level's tile set prefab. EvPairsAdded is then broadcast with
 * the pairs actually made.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public struct EvAddPairs
    {
        public int pairsCount;
        public TileType tileType;

        public EvAddPairs(TileType tileType, int pairsCount)
        {
            this.tileType = tileType;
            this.pairsCount = pairsCount;
        }
    }

    public struct EvPairsAdded
    {
        public List<Tuple2<Tile, Tile>> pairs;

        public EvPairsAdded(List<Tuple2<Tile, Tile>> pairs)
        {
            this.pairs = pairs;
        }
    }

    public class AddTilesHandler : FieldEventHandler<EvAddPairs>
    {
        protected override void OnEvent(EvAddPairs ev)
        {
            List<Tuple2<Tile, Tile>> pairs = AddTilePairsToRandomPositions(ev.pairsCount);
            TileSet tileSet =
                GameplaySettings.Instance.GetTileSet(
                    EventManager.SyncBroadcast(new SyncCurrentTileSetType()).tileSetType);
            foreach (Tuple2<Tile, Tile> pair in pairs)
            {
                TileOption option = field.Level.tileSetPrefab.GetOption(pair, field.Grid);
                pair.Item1.Init(option, tileSet, GameplaySettings.Instance.infectionEffectPrefab);
                pair.Item2.Init(option, tileSet, GameplaySettings.Instance.infectionEffectPrefab);
            }

            EventManager.Broadcast(new EvPairsAdded(pairs));
        }

        private List<Tuple2<Tile, Tile>> AddTilePairsToRandomPositions(int count)
        {
            // New pairs take pairing keys below every existing one. On an empty field with count
            // 3, the keys go 2, 1, 0; with a lowest existing index of 4, the first new key is 1.
            int currentPairIndex = !field.Tiles.Any() ? count : field.Tiles.Min(t => t.pairingInfo.pairingIndex) / 2;
            List<Tuple2<Tile, Tile>> pairs = new List<Tuple2<Tile, Tile>>();
            for (int i = 0; i < count; i++)
            {
                List<VectorInt3> freeCoords = GetFreeCells();
                // Fewer than two free cells ends the loop, so fewer pairs than requested may be
                // returned.
                if (freeCoords.Count < 2)
                    break;

                VectorInt3 tile1Coord = freeCoords[Random.Range(0, freeCoords.Count)];
                freeCoords.Remove(tile1Coord);
                // The second cell may not intersect or connect to the first. If no cell remains,
                // this round adds nothing and the key is not used.
                freeCoords = freeCoords
                    .Where(coord => !field.Grid.TilesCellsIntersectsOrConnects(tile1Coord, coord, Tile.tileSize)).ToList();
                if (freeCoords.Any())
                {
                    VectorInt3 tile2Coord = freeCoords[Random.Range(0, freeCoords.Count)];
                    currentPairIndex--;
                    pairs.Add(
                        new Tuple2<Tile, Tile>(
                            field.Level.CreateTile(tile1Coord, currentPairIndex * 2),
                            field.Level.CreateTile(tile2Coord, currentPairIndex * 2 + (currentPairIndex >= 0 ? 1 : -1))));
                }

                // Static counter shared with Field, which resets it to 0 on activation.
                Tile.curPairingIndex = currentPairIndex;
            }

            return pairs;
        }

        private List<VectorInt3> GetFreeCells()
        {
            // With no tiles, every layout cell on layer 0 counts as free.
            if (field.Tiles.Count == 0)
                return field.Level.layout.Select(t => t.cell).Where(t => t.z == 0).ToList();

            return field.Grid.GetFreeCells(field.Tiles.Where(t => t.Alive));
        }
    }
}
