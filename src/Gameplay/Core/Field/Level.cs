/*
 * Builds the playing field from a designed layout and works out the tile pairs for a level. The
 * public CreateTiles entry point runs the private CreateTiles step first. That step sets Offset
 * and a fresh Grid, places the features, instantiates one tile per layout entry and creates the
 * FieldGenerator. Pairs then come from a tutorial layout when the chosen index has one, or
 * otherwise from the generator plus special behaviours. GeneratePairs therefore relies on that
 * step having already run. Registering or removing a tile updates the shared Grid, recomputes the
 * blocked flags of its left, right and backward neighbours, and broadcasts the tile's on-field
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field {
	[ExecuteInEditMode]
	public class Level : MonoBehaviour {
		public readonly static Vector3 tileEffectOffset = new Vector3(0, 0, -0.005f);
		public readonly static Vector3 tileUnityEffectOffset = new Vector3(-0.72f, 0.89f, 0);

		/// <summary>
		/// Size of one cell in local units. ToCellCoord divides by it and ToLocalCoord multiplies
		/// by it, so the two stay inverse in the plane.
		/// </summary>
		public readonly static Size3 cellWorldSize = new Size3(0.57f, 0.87f, 0f);

		/// <summary>
		/// Dotted with a cell coordinate to get local depth, so each step right, down or up a layer
		/// changes z. For example, cell (2,1,1) gives -0.2 + 0.1 - 0.5 = -0.6.
		/// </summary>
		private readonly static Vector3 worldShiftZ = new Vector3(-0.1f, 0.1f, -0.5f);
		/// <summary>
		/// Plane offset added once per layer, so higher layers sit shifted left and up by (-0.18,
		/// 0.2) each.
		/// </summary>
		private readonly static Vector2 layerShift  = new Vector3(-0.18f, 0.2f);

		/// <summary>
		/// Suit flags record only whether the tile set has a weight entry of that suit type; the
		/// weight values are not read. specialTiles is passed on as the same reference.
		/// </summary>
		public static SharedLevelConfig CreateSharedLevelConfig(Level level) {
			return new SharedLevelConfig {
				disableTimer            = level.disableTimer,
				timeToCompleteInSeconds = level.timeToCompleteInSeconds,
				overrideScoreForFirstStar = level.overrideScoreForFirstStar,
				scoreForFirstStar       = level.scoreForFirstStar,
				scoreForSecondStar      = level.scoreForSecondStar,
				scoreForThirdStar       = level.scoreForThirdStar,
				specialTiles            = level.specialTiles,
				suits                   = new SharedTileSuitConfig {
					points   = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Points),
					bamboo   = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Bamboo),
					characters = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Characters),
					winds    = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Winds),
					dragons  = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Dragons),
					seasons  = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Seasons),
					flowers  = level.tileSetPrefab.tileSuitWeights.Any(t => t.TileSuitType == TileSuitType.Flowers)
				}
			};
		}

		/// <summary>
		/// The layer must be given by the caller because it cannot be recovered from the plane
		/// position. The layer shift is removed before dividing by the cell size. For example,
		/// local (0.96, 1.94) on layer 1 becomes plane (1.14, 1.74), which is cell (2,2,1).
		/// </summary>
		public static VectorInt3 ToCellCoord(Vector3 localCoord, int layerIndex) {
			Vector2 planeCoord = (Vector2)localCoord - layerShift * layerIndex;
			VectorInt2 planeCell = VectorInt2.InverseScale(planeCoord, cellWorldSize);
			return new VectorInt3(planeCell.x, planeCell.y, layerIndex);
		}

		/// <summary>
		/// Example: cell (2,1,1) scales to (1.14, 0.87, 0), gets z -0.6 from worldShiftZ, and gets
		/// (-0.18, 0.2) added from the layer shift, giving (0.96, 1.07, -0.6).
		/// </summary>
		public static Vector3 ToLocalCoord(VectorInt3 cellCoord) {
			return Vector3.Scale(cellCoord, cellWorldSize) + Vector3.forward * Vector3.Dot(cellCoord, worldShiftZ) + (Vector3)layerShift * cellCoord.z;
		}

	    [Header("Should level feature (letters, puzzle, etc) be stay on the screen for showing in story point")]
	    public bool keepFeatureBeforeStoryPoint = true;
        public bool disableTimer;
		public int timeToCompleteInSeconds;
	    public float timeBonusCoef = 1;

		public LevelType type = LevelType.Classic;
		public bool overrideScoreForFirstStar;
		public int scoreForFirstStar;
		public int scoreForSecondStar;
		public int scoreForThirdStar;

		/// <summary>
		/// LINQ First throws if GameplaySettings has no entry for this level type.
		/// </summary>
		public MechanicControllerBase ControllerPrefab => 
			GameplaySettings.Instance.LevelTypesDesc.First(x => x.type == type).controller;

		public string levelGoal;

		public bool hideBackground;
		public MusicTheme musicTheme = MusicTheme.LevelPlayfulMystery;
		public MusicTheme musicThemeAtEndOfLevel;
		public bool overrideMusicThemeOnTimeLeft;
		[Range(0, 100)] public float percentageOfTimeLeftForMusicSwitch = 30;
		public bool overrideMusicThemeOnTilesLeft;
		[Range(0, 100)] public float percentageOfTilesLeftForMusicSwitch = 30;

		public SharedSpecialTilesConfig specialTiles;
		[NotNull][InlinePrefab] public TileSetSettings tileSetPrefab;
		/// <summary>
		/// Design size of the layout. Offset is derived from the difference between the size passed
		/// to private CreateTiles and this value.
		/// </summary>
		[HideInInspector] public SizeInt3 fieldSize = new SizeInt3(3, 3, 2);
		[NotNull] public TileInfo[] layout = new TileInfo[0];
		[NotNull] public FieldObject[] features = new FieldObject[0];
		[NotNull] public TutorialInfo[] tutorialInfos = new TutorialInfo[0];
		[NotNull][InlinePrefab] public FieldGenerationSettings fieldGenerationSettings;
		[InlinePrefab] public GameObject featurePrefabUI;

		/// <summary>
		/// Grid and Offset are assigned only in private CreateTiles; until then Grid is null, and
		/// Clear checks for that.
		/// </summary>
		public Grid Grid { get; private set; }
		public VectorInt3 Offset { get; private set; }

		/// <summary>
		/// A negative value makes CreateTiles use the attempt number as the predefined layout index
		/// instead.
		/// </summary>
		[HideInInspector] public int predefinedLayoutIndex = -1;

		private FieldGenerator fieldGenerator;

		private void Start() {
			EventManager.Broadcast(new EvFieldInstantiated());
		}

		/// <summary>
		/// Neighbours are refreshed after the removal so tiles freed by this one lose their blocked
		/// flag.
		/// </summary>
		public void UnregisterTile(Tile tile) {
			Grid.RemoveFromCells(tile);
			TileStateChanged(tile);
			EventManager.Broadcast(new EvTileOnFieldStateChanged(tile, false));
		}

		/// <summary>
		/// With init true, no blocking is computed here. Initial layout tiles take their Blocked
		/// and TopBlocked values from TileInfo, and their neighbours are not refreshed.
		/// </summary>
		public void RegisterTile(Tile tile, bool init) {
			Grid.AddToCells(tile);
			if (!init) {
				UpdateBlockingState(tile);
				TileStateChanged(tile);
			}
			EventManager.Broadcast(new EvTileOnFieldStateChanged(tile, true));
		}

		/// <summary>
		/// Runtime creation uses init false, so the new tile and its neighbours get their blocking
		/// state at once.
		/// </summary>
		public Tile CreateTile(VectorInt3 cell, int pairingIndex) {
			
			
			var tile = CreateTile(cell, false);
			tile.pairingInfo.pairingIndex = pairingIndex;
			return tile;
		}

        /// <summary>
        /// With an index inside predefinedInfos, the tile takes that entry's pairing index, puzzle
        /// suit and special behaviour. Otherwise it gets the default pairing index and no special
        /// behaviour.
        /// </summary>
        public Tile CreateTile(TileInfo tileInfo, int predefinedLayoutIndex
            , ChapterModel chapterModel) {
	        var tile = CreateTile(tileInfo.cell + Offset, true);
	        tile.Blocked = tileInfo.blocked;
	        tile.TopBlocked = tileInfo.topBlocked;
			if (tileInfo.origin) {
				tile.pairingInfo.IsOrigin = true;
			}
	        tile.PredefinedTileType = tileInfo.tileType;
	        if (predefinedLayoutIndex >= 0 && predefinedLayoutIndex < tileInfo.predefinedInfos.Length) {
		        var predefinedInfo = tileInfo.predefinedInfos[predefinedLayoutIndex];
		        tile.pairingInfo.pairingIndex = predefinedInfo.pairingIndex;
			    if (predefinedInfo.IsPuzzle) {
				    tile.TileSuitType = TileSuitType.Puzzle;
			    }
		        tile.AddSpecialBehaviourComponent(predefinedInfo.tileType, chapterModel, predefinedInfo.turnsCount);
		    }
		    else {
			    tile.pairingInfo.pairingIndex = PairingInfo.defaultPairingIndex;
		    }

		    return tile;
	    }

		/// <summary>
		/// Returns null only when the field could not be built. When predefinedLayoutIndex is
		/// negative, attempt 0 uses tutorial layout 0, attempt 1 uses layout 1, and so on. Once the
		/// attempt number passes the tutorial layouts, pairs are generated instead. Specials come
		/// from the shared config when one is given, otherwise from this level.
		/// </summary>
		public Tuple2<Tile, Tile>[] CreateTiles(int puzzleElementsCount, int attemptCount, SharedLevelConfig sharedLevelConfigOrNull, ChapterModel chapterModel)
		{
			Debug.Log("Create tiles attempt: " + attemptCount);
			var predefinedIndex = predefinedLayoutIndex < 0 ? attemptCount : predefinedLayoutIndex;
			
			// The level's own fieldSize is passed, so Offset works out to zero on this path.
			var tiles = CreateTiles(fieldSize, predefinedIndex, chapterModel);
			if (tiles != null) {
				var result = SelectPredefinedPairs(tiles, predefinedIndex);
				if (result == null) {
					result = GeneratePairsAndAddSpecial(tiles
						, sharedLevelConfigOrNull == null ? specialTiles : sharedLevelConfigOrNull.specialTiles, chapterModel, puzzleElementsCount);
				}
				return result;
			}

		    return null;
	    }

	    private Tuple2<Tile, Tile>[] SelectPredefinedPairs(Tile[] tiles, int predefinedLayoutIndex) {
		    // An out-of-range index returns null, which tells CreateTiles to fall back to
		    // generation.
		    if (predefinedLayoutIndex < 0 || predefinedLayoutIndex >= tutorialInfos.Length) {
			    return null;
		    }
		    Debug.Log("Select predefined layout " + predefinedLayoutIndex);
		    InitTutorialTiles(tiles, predefinedLayoutIndex);
		    
		    // Pairing indices 2k and 2k+1 form one pair; for example, indices 4 and 5 both fall in
		    // group 2. The first two tiles of each group are paired.
		    return tiles.GroupBy(t => t.pairingInfo.pairingIndex / 2)
			    .Select(pair => new Tuple2<Tile, Tile>(pair.First(), pair.Skip(1).First())).ToArray();
	    }

	    /// <summary>
	    /// Each tutorial entry attaches an anchor to the first tile with a matching pairing index;
	    /// entries without a match are skipped. Puzzle tiles keep their puzzle suit.
	    /// </summary>
	    private void InitTutorialTiles(Tile[] tiles, int predefinedLayoutIndex) {
		    var tutorialInfo = tutorialInfos[predefinedLayoutIndex];
		    if (tutorialInfo.tutorialInfo != null) {
			    foreach (var info in tutorialInfo.tutorialInfo) {
				    var tile = tiles.FirstOrDefault(t => t.pairingInfo.pairingIndex == info.pairingIndex);
				    if (tile) {
					    var anchor = tile.gameObject.AddComponent<TutorialAnchorTile>();
					    anchor.id = info.anchorId;
					    anchor.touchTarget = tile.gameObject;
					    if (tile.TileSuitType != TileSuitType.Puzzle) {
						    tile.TileSuitType = info.tileSuitType;
					    }
				    }
			    }
		    }
	    }

		public Tuple2<Tile, Tile>[] GeneratePairs(IEnumerable<Tile> tiles, SharedSpecialTilesConfig specials
			, int puzzleElementsCount = 0)
		{
			Debug.Log("Generate layout");
			// The tiles sequence is enumerated twice here, once by Count and once by GetPairs. The
			// generator and Grid used here are set up by private CreateTiles.
			fieldGenerationSettings.InitTilesCount(tiles.Count());
			return this.fieldGenerator.GetPairs(this.Grid, tiles, puzzleElementsCount, specials);
		}

		public Tuple2<Tile, Tile>[] GeneratePairsAndAddSpecial(IEnumerable<Tile> tiles
			, SharedSpecialTilesConfig specials, ChapterModel chapterModel, int puzzleElementsCount) {
			var pairs = GeneratePairs(tiles, specials, puzzleElementsCount);
			// Runs after GetPairs, so it reads each tile's pairingInfo.TileType as it stands after
			// generation.
			AddSpecialBehaviours(tiles, chapterModel);
			return pairs;
		}

		private Tile[] CreateTiles(VectorInt3 fieldSize, int predefinedLayoutIndex, ChapterModel chapterModel) {
			// Half the size difference, scaled by the tile size, centres the design layout inside
			// a larger grid. For example, grid (7,5,2) against design (3,3,2) shifts by (4,2,0)
			// times the tile size, halved.
			this.Offset = VectorInt2.Scale(fieldSize - (VectorInt3)this.fieldSize, Tile.tileSize) / 2;
			this.Grid = new Grid(fieldSize, Tile.tileSize);

			// Offset and Grid are already replaced before this early null return.
			if (fieldGenerationSettings == null) {
				Debug.LogError("Field generation settings is empty");
				return null;
			}

			// Features occupy their cells before any tile is placed, so later blocking checks see
			// them.
			foreach (var feature in features) {
				feature.Init(feature.CellCoord + this.Offset);
				this.Grid.AddToCells(feature);
			}
			
			Tile[] generatedTiles = layout.Select(t => CreateTile(t, predefinedLayoutIndex, chapterModel)).ToArray();
			
			// The generator's size comes from the largest occupied cell once every tile is
			// registered.
			fieldGenerationSettings.InitFieldSize(Grid.MaxCellCoord);
			fieldGenerator = new FieldGenerator(fieldGenerationSettings);

			return generatedTiles;
		}

		/// <summary>
		/// The blocked-state event is sent only on an actual change. TopBlocked can be true only
		/// while the tile is blocked, and its change sends no event.
		/// </summary>
		private void UpdateBlockingState(Tile tile) {
			var blocked = !this.Grid.CanGetTile(tile);
			if (blocked != tile.Blocked) {
				tile.Blocked = blocked;
				EventManager.Broadcast(new FieldEventHandlers.EvTileBlockedStateChanged(tile));
			}

			var topBlocked = blocked && this.Grid.TileIsTopBlocked(tile);
			if( topBlocked != tile.TopBlocked ) {
				tile.TopBlocked = topBlocked;
			}
		}

		public void UpdateBlockingState(IEnumerable<Tile> tiles) {
			foreach (var tile in tiles) {
				UpdateBlockingState(tile);
			}
		}

		/// <summary>
		/// Only neighbours are recomputed; the changed tile's own flags are left as they are.
		/// </summary>
		public void TileStateChanged(Tile tile) {
			UpdateBlockingState(this.Grid.GetLeftTiles(tile));
			UpdateBlockingState(this.Grid.GetRightTiles(tile));
			UpdateBlockingState(this.Grid.GetBackwardTiles(tile));
		}

		public void Clear() {
			if (this.Grid != null) {
				this.Grid.Clear();
			}
		}

		/// <summary>
		/// The tile is parented to the level, given its cell, then registered, which adds it to the
		/// Grid.
		/// </summary>
		private Tile CreateTile(VectorInt3 cell, bool init) {
			var tile = Instantiate(GameplaySettings.Instance.tilePrefab, transform);
			tile.Init(cell);
			RegisterTile(tile, init);
			return tile;
		}

		/// <summary>
		/// Adds a behaviour component to every tile whose pairing type is not Basic.
		/// </summary>
		private static void AddSpecialBehaviours(IEnumerable<Tile> tiles, ChapterModel chapterModel) {
			foreach (var tile in tiles) {
				if (tile.pairingInfo.TileType != SpecialTiles.TileType.Basic
					|| tile.pairingInfo.TileType != SpecialTiles.TileType.Basic) {
					tile.AddSpecialBehaviourComponent(tile.pairingInfo.TileType, chapterModel);
				}
			}
		}
	}
}
