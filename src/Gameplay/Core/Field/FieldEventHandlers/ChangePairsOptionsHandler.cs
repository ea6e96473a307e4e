/*
 * Handles EvChangePairsOptions by picking up to pairsCount matchable pairs of ordinary tiles. Both
 * tiles of each pair are re-initialised with the event's option, and a light effect plays on each.
 * Tiles with a special TypeId, or of the Flower, Rabbit or TimerBonus type, are never chosen.
 * Pairs are found one at a time, excluding earlier picks, and selection stops at the first round
 * that finds none.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Utils.Collections;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public struct EvChangePairsOptions
    {
        public int pairsCount;
        public TileOption tileOption;

        public EvChangePairsOptions(TileOption tileOption, int pairsCount)
        {
            this.tileOption = tileOption;
            this.pairsCount = pairsCount;
        }
    }

    public class ChangePairsOptionsHandler : FieldEventHandler<EvChangePairsOptions>
    {
        protected override void OnEvent(EvChangePairsOptions ev)
        {
            // An empty field changes nothing.
            if (field.Tiles.Count > 0)
            {
                List<Tuple2<Tile, Tile>> pairs = SelectCurrentMatchingPairs(ev.pairsCount,
                    t => t.TypeId < TileOption.specialTileOptionStartIndex
                         && t.TileType != TileType.Flower
                         && t.TileType != TileType.Rabbit
                         && t.TileType != TileType.TimerBonus);
                foreach (Tuple2<Tile, Tile> pair in pairs)
                {
                    // Both tiles take the first tile's tile set.
                    pair.Item1.Init(ev.tileOption, pair.Item1.TileSet);
                    pair.Item1.PlaySpineEffect(GameplaySettings.Instance.lightEffectPrefab, true);
                    pair.Item2.Init(ev.tileOption, pair.Item1.TileSet);
                    pair.Item2.PlaySpineEffect(GameplaySettings.Instance.lightEffectPrefab, true);
                }
            }
        }

        private List<Tuple2<Tile, Tile>> SelectCurrentMatchingPairs(int count, System.Func<Tile, bool> condition)
        {
            // Shuffled so the order in which the grid receives tiles varies between calls. Blocked
            // and backup start with the same tiles but are separate lists.
            List<Tile> selectableTiles = field.GetAvailableTiles().Where(condition).Shuffle().ToList();
            List<Tile> blockedTiles = field.GetVisibleBlockedTiles().Where(condition).Shuffle().ToList();
            List<Tile> backupTiles = field.GetVisibleBlockedTiles().Where(condition).Shuffle().ToList();

            Tuple2<Tile, Tile> prevPair = null;
            List<Tuple2<Tile, Tile>> pairs = new List<Tuple2<Tile, Tile>>();
            for (int i = 0; i < count; i++)
            {
                // Removes the previous pair from all three lists, so no tile is picked twice.
                if (prevPair != null)
                {
                    selectableTiles.Remove(prevPair.Item1);
                    blockedTiles.Remove(prevPair.Item1);
                    selectableTiles.Remove(prevPair.Item2);
                    blockedTiles.Remove(prevPair.Item2);
                    backupTiles.Remove(prevPair.Item1);
                    backupTiles.Remove(prevPair.Item2);
                }
                // Falls back in order: generated partners among available and blocked tiles, then
                // generated partners among the blocked tiles alone, then any two tiles of the same
                // TypeId.
                Tuple2<Tile, Tile> pair =

                    // Select best pair
                    field.Grid.SelectCurrentMatchingPair(selectableTiles, blockedTiles, t => t.pairingInfo.pairingIndex / 2)
                    ??
                    // Backup pair from blocked
                    (field.Grid.SelectCurrentMatchingPair(backupTiles, null, t => t.pairingInfo.pairingIndex / 2)
                     ??
                     // Select possible pair (to connect or backup from blocked)
                     field.Grid.SelectCurrentMatchingPair(selectableTiles, blockedTiles, t => t.TypeId));
                prevPair = pair;
                if (prevPair == null)
                    break;
                pairs.Add(prevPair);
            }
            return pairs;
        }
    }
}
