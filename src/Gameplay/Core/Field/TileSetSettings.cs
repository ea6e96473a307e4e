/*
 * Gives each pair of tiles on a level one shared tile option. InitTilesPairOptions first rebuilds
 * the tileOptions array from the suits that the tile set contains and the level allows. It then
 * walks the pairs outward from a chosen start. GetOption makes a weighted pick from the same array
 * and avoids the options held by the tiles the grid reports as backward, so it relies on
 * InitTileOptions having run.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Story;
using Assets.Scripts.Utils.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
  public class TileSetSettings : MonoBehaviour
  {
    [NotNull]
    public TileSuitWeight[] tileSuitWeights;

    private TileOption[] tileOptions;

    /// <summary>
    /// Options of backward tiles from both tiles of the pair are excluded. If that excludes every
    /// option, the pick falls back to the full weighted set.
    /// </summary>
    public TileOption GetOption(Tuple2<Tile, Tile> pair, Grid grid)
    {
      var excludeOptions = grid.GetBackwardTiles(pair.Item1).Select(t => t.TileOption).ToList();
      
      excludeOptions.AddRange(grid.GetBackwardTiles(pair.Item2).Select(t => t.TileOption));

      var optionsWithExcludes =
        tileOptions.Where(t =>  !excludeOptions.Contains(t)).ToArray();

      return optionsWithExcludes.Length > 0 
        ? RandomParameter.Choose(optionsWithExcludes, t => t.weight) 
        : RandomParameter.Choose(tileOptions, t => t.weight);
    }

    public void InitTilesPairOptions(TileSet tileSet, Tuple2<Tile, Tile>[] pairs, float startPair, float randomPairPossibility, SharedLevelConfig sharedLevelConfigOrNull, Grid grid) 
    {
      InitTileOptions(tileSet, sharedLevelConfigOrNull);
       
      // startPair scales the start position: 5 pairs with startPair 0.5 give offset 2, and the
      // loop below orders them 2, 3, 1, 4, 0. Here index counts filled slots and i is the distance
      // from offset.
      var offset = (int)((pairs.Length - 1) * startPair);
      var sortedPairs = new Tuple2<Tile, Tile>[pairs.Length];
      sortedPairs[0] = pairs[offset];
      for (int index = 0, i = 1; index < pairs.Length - 1; i++)
      {
        if (offset + i < pairs.Length)
          sortedPairs[++index] = pairs[offset + i];
        if (offset - i >= 0)
          sortedPairs[++index] = pairs[offset - i];
      }

      var tileOptionsLength = tileOptions.Length;
      var tileOptionsIndex = 0;

      foreach (var pair in sortedPairs) 
      {
        // Only Item1 is checked, so a pair whose first tile already has an option is left as it
        // is.
        if (pair.Item1.TileOption != null)
          continue;
      
        TileOption option;

        if (pair.Item1.TileSuitType != TileSuitType.None)
        {
          // A tile with a fixed suit picks uniformly among that suit's options and ignores the
          // weights.
          var options = tileOptions.Where(t => t.suitType == pair.Item1.TileSuitType).ToArray();
          if (options.Any())
          {
            option = options[Random.Range(0, options.Length)];
          }
          else
          {
            Debug.LogError($"Unexpected Tile Suit Type {pair.Item1.TileSuitType}");
            option = GetOption(pair, grid);
          }
        }
        else if (tileOptionsIndex < tileOptionsLength && Random.value - randomPairPossibility > -Mathf.Epsilon)
        {
        
          // This branch runs when Random.value is at least about randomPairPossibility. Options
          // are then handed out in shuffled order, each at most once, until the list runs out;
          // after that the picks are weighted random.
          option = tileOptions[tileOptionsIndex];
          ++tileOptionsIndex;
        }
        else
        {
          option = GetOption(pair, grid);
        }
      
        pair.Item1.Init(option, tileSet);
        pair.Item2.Init(option, tileSet);
      }
    }

    private void InitTileOptions(TileSet tileSet, SharedLevelConfig sharedLevelConfigOrNull)
    {
      var tileOptionsList = new List<TileOption>();
      for (int i = 0; i < tileSuitWeights.Length; i++)
      {
        var suitWeights = tileSuitWeights[i];
        var tileSuit = tileSet.GetSuit(suitWeights.TileSuitType);
        if (tileSuit == null || tileSuit.tileOptions.Length <= 0)  continue;
        if (sharedLevelConfigOrNull != null && !sharedLevelConfigOrNull.suits.IsTileSuitAvailable(tileSuit.type))
          continue;

        suitWeights.tilesWeight.InitScale(tileSuit.tileOptions.Length);
        for (int j = 0; j < tileSuit.tileOptions.Length; j++)
        {
          var tileOption = tileSuit.tileOptions[j];
          // The id packs the suit entry and the option index, so i = 2 and j = 5 give 131077. The
          // weight is the suit weight times the option's scaled weight.
          tileOptionsList.Add(new TileOption((i << 16) + j, tileOption.sprites, '\0', suitWeights.weight * suitWeights.tilesWeight.GetValue(j), tileSuit.type));
        }
      }

      // Shuffling gives the sequential hand-out above a random order.
      tileOptions = tileOptionsList.Shuffle().ToArray();
    }
  }
}
