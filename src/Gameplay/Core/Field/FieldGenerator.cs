/*
 * Orders a field's tiles into pairs by simulating play. Open tiles are queued in Baskets, grouped
 * by how deep in the opening chain they were released. Each step picks two open tiles through
 * FieldGenerationSettings, marks them paired and opens the neighbours they release. GetPairs
 * drives this loop, numbers the tiles, marks puzzle pairs and finally hands out special tile
 * types.
 */
namespace Assets.Scripts.Gameplay.Core.Field {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SpecialTiles;
	using Story;
	using UnityEngine;
	using Utils.Collections;

	public class PairingInfo {
		public enum PairingState {
			New,
			Open,
			Paired
		}

		public const int defaultPairingIndex = -1;

		public int pairingIndex;
		PairingState state;

		public TileType TileType { get; set; } = TileType.Basic;

		public bool IsNew => state == PairingState.New;
		public bool IsOrigin { get; set; }
		public bool IsLastOfNeighbors { get; set; }
		public bool IsOpen => state == PairingState.Open;
		public bool IsPaired => state == PairingState.Paired;

		public bool IsOpenOrPaired => state == PairingState.Open || state == PairingState.Paired;

		/// <summary>
		/// Clears only state and pairingIndex; TileType, IsOrigin and IsLastOfNeighbors keep their
		/// values.
		/// </summary>
		public void Reset() {
			state = PairingState.New;
			pairingIndex = defaultPairingIndex;
		}

		public void SetOpen() {
			state = PairingState.Open;
		}

		public void SetPaired() {
			state = PairingState.Paired;
		}
	}

	public class BasketElement<T> {
		public BasketElement(T value, int basketIndex) {
			Value = value;
			BasketIndex = basketIndex;
		}

		public T Value { get; private set; }
		public int BasketIndex { get; private set; }
	}

	/// <summary>
	/// A queue grouped by depth: an element added with no parent lands in basket 0, and one added
	/// with a parent lands one basket deeper than that parent. currentFirstQueueIndex points at the
	/// shallowest basket that still holds elements.
	/// </summary>
	public class Baskets<T> {
		readonly List<List<BasketElement<T>>> baskets = new List<List<BasketElement<T>>>();
		int currentFirstQueueIndex;

		public int Count { get; private set; }
		public void Add(T value, BasketElement<T> parent) {
			var basketIndex = parent == null ? 0 : parent.BasketIndex + 1;

			if (baskets.Count == basketIndex) {
				baskets.Add(new List<BasketElement<T>>());
			}

			baskets[basketIndex].Add(new BasketElement<T>(value, basketIndex));
			Count += 1;
			if (basketIndex < currentFirstQueueIndex) {
				currentFirstQueueIndex = basketIndex;
			}
		}

		public void Remove(BasketElement<T> value) {
			baskets[value.BasketIndex].Remove(value);
			Count -= 1;

			// Removing from the first basket may empty it, so the index skips forward past empty
			// baskets; it can end equal to baskets.Count once everything is removed.
			if (currentFirstQueueIndex == value.BasketIndex) {
				while (baskets.Count > currentFirstQueueIndex && baskets[currentFirstQueueIndex].Count == 0) {
					currentFirstQueueIndex++;
				}
			}
		}

		/// <summary>
		/// Returns depth + 1 baskets starting at the first non-empty one; for example, first index
		/// 2 and depth 1 give baskets 2 and 3, flattened.
		/// </summary>
		public BasketElement<T>[] Get(int depth) {
			return baskets.Skip(currentFirstQueueIndex).Take(depth + 1).SelectMany(b => b).ToArray();
		}
	}

	public class FieldGenerator {
		readonly Baskets<Tile> openTiles = new Baskets<Tile>();
		readonly FieldGenerationSettings settings;

		public FieldGenerator(FieldGenerationSettings settings) {
			this.settings = settings;
		}

		public Tuple2<Tile, Tile>[] GetPairs(
			Grid grid, IEnumerable<Tile> tiles,
			int puzzlePairsCount, SharedSpecialTilesConfig specials) {
			var regularTilesCount = tiles.Count();
			var regularPairsCount = regularTilesCount / 2;
			var pairs = new Tuple2<Tile, Tile>[regularPairsCount];

			SelectStartTiles(grid, tiles);
			Tuple2<Tile, Tile> prevPair = null;
			var puzzlePairIndex = 0;
			// With an odd tile count one tile stays unpaired; for example, 21 tiles give 10 steps.
			// Null is returned if the open queue runs dry before every pair is made.
			for (var step = 0; step < regularPairsCount; step++) {
				if (openTiles.Count == 0) {
					return null;
				}

				prevPair = pairs[step] = GetPair(step, prevPair, grid);

				// Pair k gets pairing indices 2k and 2k+1, in the order its tiles were chosen.
				prevPair.Item1.pairingInfo.pairingIndex = step * 2;
				prevPair.Item2.pairingInfo.pairingIndex = step * 2 + 1;

				if (IsPuzzlePair(step, puzzlePairIndex, puzzlePairsCount, regularPairsCount)) {
					prevPair.Item1.TileSuitType = TileSuitType.Puzzle;
					prevPair.Item2.TileSuitType = TileSuitType.Puzzle;
					puzzlePairIndex++;
				}

				ValidateSpecials(prevPair);
			}

			AssignSpecialBehaviours(specials, pairs);
			return pairs;
		}

		/// <summary>
		/// Drops any tile type a tile cannot carry, then extends a Flower on one tile to its mate
		/// when the mate qualifies.
		/// </summary>
		static void ValidateSpecials(Tuple2<Tile, Tile> pair) {
			if (!CanBeSpecial(pair.Item1, pair.Item1.pairingInfo.TileType)) {
				pair.Item1.pairingInfo.TileType = TileType.Basic;
			}

			if (!CanBeSpecial(pair.Item2, pair.Item2.pairingInfo.TileType)) {
				pair.Item2.pairingInfo.TileType = TileType.Basic;
			}

			if (pair.Item1.pairingInfo.TileType == TileType.Flower) {
				if (CanBeSpecial(pair.Item2, TileType.Flower)) {
					pair.Item2.pairingInfo.TileType = TileType.Flower;
				} else {
					pair.Item2.pairingInfo.TileType = TileType.Basic;
				}
			} else if (pair.Item2.pairingInfo.TileType == TileType.Flower) {
				if (CanBeSpecial(pair.Item1, TileType.Flower)) {
					pair.Item1.pairingInfo.TileType = TileType.Flower;
				} else {
					pair.Item1.pairingInfo.TileType = TileType.Basic;
				}
			}
		}

		/// <summary>
		/// Spreads puzzle pairs over the steps using integer division. With 10 pairs and 3 puzzles,
		/// the target steps are 3, 6 and 9. The counter advances only on a match, so the targets
		/// are checked one after another.
		/// </summary>
		static bool IsPuzzlePair(int pairIndex, int puzzleElementIndex, int puzzlePairsCount, int pairsCount) {
			return puzzlePairsCount > 0 && pairIndex == (puzzleElementIndex + 1) * (pairsCount - 1) / puzzlePairsCount;
		}

		static void AssignSpecialBehaviours(SharedSpecialTilesConfig specials, Tuple2<Tile, Tile>[] pairs) {
			// One shuffle is shared by all types, and a tile must still be Basic to be assigned,
			// so types earlier in this order claim tiles first. Non-Flower types use only one tile
			// of a pair, which leaves the other tile available to later types.
			var assignablePairs = pairs.Shuffle().ToArray();
			AssignSpecialBehaviour(TileType.Locked, specials.lockedTilesCount, assignablePairs);
			AssignSpecialBehaviour(TileType.Flower, specials.flowerTilesCount, assignablePairs);
			AssignSpecialBehaviour(TileType.Freezing, specials.freezingTilesCount, assignablePairs);
			AssignSpecialBehaviour(TileType.Rabbit, specials.rabbitTilesCount, assignablePairs);
			AssignSpecialBehaviour(TileType.TimerBonus, specials.timerTilesCount, assignablePairs);
			AssignSpecialBehaviour(TileType.Hidden, specials.hiddenTilesCount, assignablePairs);
		}

		/// <summary>
		/// Pairs predefined for this type are handled first, and those beyond count are reset to
		/// Basic. Any shortfall is filled from pairs with no predefined type, capped at what
		/// exists. Example: count 3 with one predefined pair and five free pairs gives the
		/// predefined pair plus the first two free ones.
		/// </summary>
		static void AssignSpecialBehaviour(TileType tileType, int count, Tuple2<Tile, Tile>[] pairs) {
			var pairsToAssign = pairs.Where(t => CanBeSpecial(t, tileType, true)).ToArray();
			int i;
			int pairsToAssignCount = pairsToAssign.Length;
			for (i = 0; i < pairsToAssignCount; i++) {
				if (i < count) {
					AssignSpecialBehaviour(tileType, pairsToAssign[i], true);
				} else {
					pairsToAssign[i].Item1.pairingInfo.TileType = TileType.Basic;
					pairsToAssign[i].Item2.pairingInfo.TileType = TileType.Basic;
				}
			}

			if (i < count) {
				var additionalPairs = pairs.Where(t => CanBeSpecial(t, tileType, false)).ToArray();

				count = Math.Min(count, pairsToAssignCount + additionalPairs.Length);

				for (; i < count; i++) {
					AssignSpecialBehaviour(tileType, additionalPairs[i - pairsToAssignCount], false);
				}
			}
		}

		/// <summary>
		/// Flower always goes on both tiles; any other type goes on one tile while the other tile
		/// is set to Basic.
		/// </summary>
		static void AssignSpecialBehaviour(TileType tileType, Tuple2<Tile, Tile> pair, bool predefined) {
			if (tileType == TileType.Flower) {
				pair.Item1.pairingInfo.TileType = tileType;
				pair.Item2.pairingInfo.TileType = tileType;
			} else if (predefined ? pair.Item1.pairingInfo.TileType == tileType : CanBeSpecial(pair.Item1, tileType)) {
				pair.Item1.pairingInfo.TileType = tileType;
				pair.Item2.pairingInfo.TileType = TileType.Basic;
			} else {
				pair.Item1.pairingInfo.TileType = TileType.Basic;
				pair.Item2.pairingInfo.TileType = tileType;
			}
		}

		static bool CanBeSpecial(Tuple2<Tile, Tile> pair, TileType tileType, bool predefined) {
			if (tileType == TileType.Flower) {
				return CanBeSpecial(pair.Item1, tileType, predefined) && CanBeSpecial(pair.Item2, tileType, predefined);
			}

			return CanBeSpecial(pair.Item1, tileType, predefined) || CanBeSpecial(pair.Item2, tileType, predefined);
		}

		static bool CanBeSpecial(Tile tile, TileType tileType, bool predefined) {
			return tile.pairingInfo.TileType == TileType.Basic &&
			       (predefined ? tile.PredefinedTileType == tileType : tile.PredefinedTileType == TileType.None) &&
			       CanBeSpecial(tile, tileType);
		}

		/// <summary>
		/// Per-type placement rule; Basic and any type not listed here are never allowed.
		/// </summary>
		static bool CanBeSpecial(Tile tile, TileType tileType) {
			switch (tileType) {
				case TileType.Locked:
					return tile.pairingInfo.IsLastOfNeighbors;
				case TileType.Flower:
				case TileType.Rabbit:
				case TileType.TimerBonus:
					return tile.Blocked && !tile.IsPuzzle;
				case TileType.Freezing:
					return tile.Blocked;
				case TileType.None:
				case TileType.Hidden:
					return true;
			}

			return false;
		}

		void SelectStartTiles(Grid grid, IEnumerable<Tile> tiles) {
			tiles.Where(tile => IsNewOpenTile(grid, tile)).ToList().ForEach(t => AddOpenTile(t, null));
		}

		/// <summary>
		/// Tiles released by a paired tile are queued with it as parent, so they sit one basket
		/// deeper. IsNewOpenTile skips tiles that are already Open, so repeated calls never add a
		/// tile twice.
		/// </summary>
		void AddNewOpenTiles(Grid grid, BasketElement<Tile> tile) {
			foreach (var leftTile in grid.GetLeftTiles(tile.Value)) {
				if (IsNewOpenTile(grid, leftTile)) {
					AddOpenTile(leftTile, tile);
				}
			}

			foreach (var rightTile in grid.GetRightTiles(tile.Value)) {
				if (IsNewOpenTile(grid, rightTile)) {
					AddOpenTile(rightTile, tile);
				}
			}

			foreach (var backwardTile in grid.GetBackwardTiles(tile.Value)) {
				if (IsNewOpenTile(grid, backwardTile)) {
					AddOpenTile(backwardTile, tile);
				}
			}
		}

		/// <summary>
		/// A tile opens only when it exists, is alive and is still New, no alive unpaired tile lies
		/// in its forward direction, and its whole left side or whole right side is empty, dead or
		/// paired.
		/// </summary>
		static bool IsNewOpenTile(Grid grid, Tile tile) {
			if (!tile || !tile.Alive || tile.pairingInfo.IsOpenOrPaired) {
				return false;
			}

			if (grid.GetForwardTiles(tile).Any(ft => ft && ft.Alive && !ft.pairingInfo.IsPaired)) {
				return false;
			}

			return grid.GetLeftTiles(tile).All(lt => !lt || !lt.Alive || lt.pairingInfo.IsPaired) ||
			       grid.GetRightTiles(tile).All(rt => !rt || !rt.Alive || rt.pairingInfo.IsPaired);
		}

		void AddOpenTile(Tile tile, BasketElement<Tile> parentTile) {
			tile.pairingInfo.SetOpen();
			openTiles.Add(tile, parentTile);
		}

		BasketElement<Tile> SetPaired(Grid grid, BasketElement<Tile> tile, Tile mate = null) {
			// This is evaluated before the tile's own state changes. It is true only when every
			// flat neighbour is already paired and none is the mate, so a second tile lying beside
			// its first never counts. Removing the tile before the second choice keeps the first
			// tile out of the candidates.
			tile.Value.pairingInfo.IsLastOfNeighbors = grid.GetTilesAroundFlatDirections(tile.Value.CellCoord).All(t => t != mate && t.pairingInfo.IsPaired);
			openTiles.Remove(tile);
			tile.Value.pairingInfo.SetPaired();
			return tile;
		}

		BasketElement<Tile> GetFirstTile(int step, Tuple2<Tile, Tile> prevPair, Grid grid) {
			return SetPaired(grid, settings.ChooseFirstTile(step, prevPair, openTiles));
		}

		BasketElement<Tile> GetSecondTile(int step, Tile firstTile, Grid grid) {
			return SetPaired(grid, settings.ChooseSecondTile(step, firstTile, openTiles), firstTile);
		}

		Tuple2<Tile, Tile> GetPair(int step, Tuple2<Tile, Tile> prevPair, Grid grid) {
			var additional = false;
			// Normally the first tile's neighbours open only after the second tile is chosen, so
			// the mate cannot be a tile that the first one released. If the first pick emptied the
			// queue, they are opened early instead, and the flag prevents a second call.
			var firstTile = GetFirstTile(step, prevPair, grid);
			if (openTiles.Count == 0) {
				Debug.LogError("Non classic generation for classic settings");
				AddNewOpenTiles(grid, firstTile);
				additional = true;
			}
			var secondTile = GetSecondTile(step, firstTile.Value, grid);
			if (!additional) {
				AddNewOpenTiles(grid, firstTile);
			}
			AddNewOpenTiles(grid, secondTile);

			return new Tuple2<Tile, Tile>(firstTile.Value, secondTile.Value);
		}
	}
}
