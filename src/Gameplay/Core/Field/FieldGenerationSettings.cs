/*
 * Tunes how the pair generator picks tiles. The scales of its random parameters are set from the
 * tile count and the field size. Each step then narrows the open tiles held in a Baskets queue to
 * a candidate set and picks one tile from it. The first tile of a pair is scored by its distance
 * to the previous pair, and the second by its distance to the first tile. Each score is the
 * product of three per-axis values.
 */
namespace Assets.Scripts.Gameplay.Core.Field {
	using System;
	using System.Linq;
	using Core.Field.SpecialTiles;
	using Story;
	using UnityEngine;
	using Utils.Collections;

	public class FieldGenerationSettings : MonoBehaviour {
		[Header("Amount of available opened tiles used for next pair selection (in order of opening)")]
		public RandomParameter activeOpenSequenceDepth;
		[Header("Amount of layers count for searching next opened pair of tiles")]
		public RandomParameter activeLayersCount;

		public RandomParameter pairsDistanceWeightX;
		public RandomParameter pairsDistanceWeightY;
		public RandomParameter pairsDistanceWeightZ;

		public RandomParameter distanceInPairWeightX;
		public RandomParameter distanceInPairWeightY;
		public RandomParameter distanceInPairWeightZ;

		[Range(0f, 1f)]
		public float startPair;
		[Range(0f, 1f)]
		public float randomPairPossibility;

		/// <summary>
		/// Both step-driven parameters are scaled to the last pair index; for example, 20 tiles
		/// give 10 pairs and a scale of 9.
		/// </summary>
		public void InitTilesCount(int tilesCount) {
			var lastPairIndex = tilesCount / 2 - 1;
			activeOpenSequenceDepth.InitScale(lastPairIndex);
			activeLayersCount.InitScale(lastPairIndex);
		}

		public void InitFieldSize(VectorInt3 maxCellCoord) {
			pairsDistanceWeightX.InitScale(maxCellCoord.x);
			pairsDistanceWeightY.InitScale(maxCellCoord.y);
			pairsDistanceWeightZ.InitScale(maxCellCoord.z);
			
			distanceInPairWeightX.InitScale(maxCellCoord.x);
			distanceInPairWeightY.InitScale(maxCellCoord.y);
			distanceInPairWeightZ.InitScale(maxCellCoord.z);
		}

		/// <summary>
		/// At least one tile must be in the selected baskets, because Max throws on an empty
		/// sequence. Origin tiles are offered only when nothing else is left. Example: with maxZ 3
		/// and a layer count of 1, tiles at z 2 and 3 are kept. If 2 tiles sit at z 3 and 4 at z 2,
		/// all 6 are returned; if 5 sit at z 3, only those 5 are returned.
		/// </summary>
		public BasketElement<Tile>[] ChoosePossibleTiles(int step, Baskets<Tile> baskets) {
			var possibleOpenedTiles = baskets.Get(Mathf.Max((int) activeOpenSequenceDepth.GetValue(step), 0));

			var maxZ = possibleOpenedTiles.Max(t => t.Value.CellCoord.z);
			var possibleZ = maxZ - Mathf.Max((int) activeLayersCount.GetValue(step), 0);
			possibleOpenedTiles = possibleOpenedTiles.Where(t => t.Value.CellCoord.z >= possibleZ).ToArray();
			
			if (possibleOpenedTiles.All(t => t.Value.pairingInfo.IsOrigin)) {
				return possibleOpenedTiles;
			}
			
			possibleOpenedTiles = possibleOpenedTiles.Where(t => !t.Value.pairingInfo.IsOrigin).ToArray();
			
			var firstLayerTiles = possibleOpenedTiles.Where(t => t.Value.CellCoord.z == maxZ).ToArray();
			var constFlattening = possibleOpenedTiles.Count(t => t.Value.CellCoord.z == maxZ - 1);
			
			return firstLayerTiles.Length == 0 || firstLayerTiles.Length < constFlattening ? possibleOpenedTiles : firstLayerTiles;
		}

		public BasketElement<Tile> ChooseFirstTile(int step, Tuple2<Tile, Tile> prevPair, Baskets<Tile> baskets) {
			var possibleOpenedTiles = ChoosePossibleTiles(step, baskets);

			// On the first step there is no previous pair, so the pick is uniform; Range with int
			// bounds excludes the upper bound.
			if (prevPair == null) {
				return possibleOpenedTiles[UnityEngine.Random.Range(0, possibleOpenedTiles.Length)];
			}

			return RandomParameter.Choose(possibleOpenedTiles, t => {
				// The previous pair counts as one target, so each axis is measured against the
				// combination of the offsets to both of its tiles.
				var distance = Distance(t.Value, prevPair);
				return pairsDistanceWeightX.GetValue(distance.x) *
				       pairsDistanceWeightY.GetValue(distance.y) *
				       pairsDistanceWeightZ.GetValue(distance.z);
			});
		}

		public BasketElement<Tile> ChooseSecondTile(int step, Tile firstTile, Baskets<Tile> baskets) {
			var possibleOpenedTiles = ChoosePossibleTiles(step, baskets);
			return RandomParameter.Choose(possibleOpenedTiles, t => {
				var xyzDistance = Distance(t.Value, firstTile);
				return distanceInPairWeightX.GetValue(xyzDistance.x) *
				       distanceInPairWeightY.GetValue(xyzDistance.y) *
				       distanceInPairWeightZ.GetValue(xyzDistance.z);
			});
		}

		static VectorInt3 Distance(Tile tile1, Tile tile2) {
			return VectorInt3.Abs(tile1.CellCoord - tile2.CellCoord);
		}

		static VectorInt3 Distance(Tile tile, Tuple2<Tile, Tile> prevPair) {
			return VectorInt3.Min(Distance(tile, prevPair.Item1), Distance(tile, prevPair.Item2));
		}

	}
}
