/*
 * Serializable configuration types for a chapter's levels, plus ChapterModel, which holds a
 * chapter's assets and resolves per-level settings. ChapterModel names its shared config after the
 * consumable type for its case and chapter. GetLevelConfigOrNull prefers that shared data and
 * otherwise builds a config from the level asset. When neither covers the index, it logs an error
 * and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
	[Serializable]
	public struct SharedTileSuitConfig
	{
		public bool points;
		public bool bamboo;
		public bool characters;
		public bool winds;
		public bool dragons;
		public bool seasons;
		public bool flowers;

		/// <summary>
		/// Suit types not listed in the switch are reported unavailable.
		/// </summary>
		public bool IsTileSuitAvailable(TileSuitType tileSuitType)
		{
			switch (tileSuitType)
			{
			case TileSuitType.Points:
				return points;
			case TileSuitType.Bamboo:
				return bamboo;
			case TileSuitType.Characters:
				return characters;
			case TileSuitType.Winds:
				return winds;
			case TileSuitType.Dragons:
				return dragons;
			case TileSuitType.Seasons:
				return seasons;
			case TileSuitType.Flowers:
				return flowers;
			default:
				return false;
			}
		}
	}

	[Serializable]
	public struct SharedSpecialTilesConfig
	{
		/// <summary>
		/// Range attributes bound the Inspector sliders only; values assigned from code are not
		/// clamped.
		/// </summary>
		[Range(0f, 10f)]
		public int flowerTilesCount;
		[Range(0f, 20f)]
		public int hiddenTilesCount;
		[Range(0f, 20f)]
		public int lockedTilesCount;
		[Range(0f, 20f)]
		public int rabbitTilesCount;
		[Range(0f, 20f)]
		public int freezingTilesCount;
		[Range(0f, 20f)]
		public int timerTilesCount;

		/// <summary>
		/// Only the locked-tile count is taken from the tiles; every other special tile count
		/// starts at zero.
		/// </summary>
		public SharedSpecialTilesConfig(IEnumerable<Tile> tiles)
		{
			lockedTilesCount = tiles.Count((Tile tile) => tile.TileType == TileType.Locked);
			flowerTilesCount = 0;
			hiddenTilesCount = 0;
			rabbitTilesCount = 0;
			freezingTilesCount = 0;
			timerTilesCount = 0;
		}
	}

	[Serializable]
	public class SharedLevelConfig
	{
		public bool disableTimer;
		public int timeToCompleteInSeconds;
		public bool overrideScoreForFirstStar;
		public int scoreForFirstStar;
		public int scoreForSecondStar;
		public int scoreForThirdStar;
		public SharedSpecialTilesConfig specialTiles;
		public SharedTileSuitConfig suits;
	}

	[Serializable]
	public class LevelSpecificMysteryBoxConfig
	{
		public int levelIndex;
		[Header("Default config will be used if empty")]
		public RewardDesc[] firstBoxRewards;
		[Header("Default config will be used if empty")]
		public RewardDesc[] secondBoxRewards;
		[Header("Default config will be used if empty")]
		public RewardDesc[] thirdBoxRewards;
	}

	[Serializable]
	public class SharedChapterConfig
	{
		public LevelSpecificMysteryBoxConfig[] levelSpecificRewards;
		[HideInInspector]
		public SharedLevelConfig[] sharedLevelConfigs;
	}

	public class ChapterModel : SharedConfigHandler<SharedChapterConfig>
	{
		/// <summary>
		/// A byte limited in the Inspector to 0 through 2; together with caseIndex it selects the
		/// shared config name.
		/// </summary>
		[Range(0f, 2f)]
		public byte chapterIndex;

		public CaseId caseIndex = CaseId.None;

		public LevelsCollection levels;

		public DialogsCollection dialogs;

		public StoryCollection story;

		public FlowerTileConfig flowerTileConfig;

		public LockedTileConfig lockedTileConfig;

		public RabbitTileConfig rabbitTileConfig;

		public FreezingTileConfig freezingTileConfig;

		public TimerBonusTileConfig timerBonusTileConfig;

		[HideInInspector]
		public byte lastUsedDialogId;

		public override string SharedConfigName
		{
			get
			{
				// The name depends on both caseIndex and chapterIndex, so changing either changes
				// which shared config this model refers to.
				return ConsumableSettings.GetChapterConsumableType(caseIndex, chapterIndex).ToString();
			}
		}

		public SharedLevelConfig GetLevelConfigOrNull(int index)
		{
			// Shared configs win whenever they cover the index. With 5 shared configs and 8
			// levels, index 6 is built from levels.levels[6], and index 8 logs an error and
			// returns null.
			if (sharedConfig.sharedLevelConfigs.Length > index)
			{
				return sharedConfig.sharedLevelConfigs[index];
			}
			if (levels.levels.Length > index)
			{
				return Level.CreateSharedLevelConfig(levels.levels[index]);
			}
			UnityEngine.Debug.LogErrorFormat("Level config not found for case {0} chapter {1} level {2}", new object[]
			{
				caseIndex,
				chapterIndex,
				index
			});
			return null;
		}
	}
}
