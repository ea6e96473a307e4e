/*
 * Holds the gameplay tuning values, prefabs and sprites set on one scene component, plus static
 * constants and IDs that other code reads. The component is reached through the lazily cached
 * Instance property, and its shared config is named Common. Awake fills the static layer IDs and
 * the special flower and rabbit tile options, so those statics keep their default values until an
 * instance has woken. The lookup methods search the serialized consumable, power-up and tile set
 * arrays by consumable type.
 */
using System;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Assets.Scripts.Gameplay.Core
{
  public class GameplaySettings : SharedConfigHandler<SharedConfig>
  {
    /// <summary>
    /// Cache behind Instance, filled on first access.
    /// </summary>
    private static GameplaySettings instance;

    public static readonly string layerTilesName = "Tiles";

    public static readonly string layerOverhudName = "OverHUD";

    public static readonly string layerFXName = "FX";

    public static readonly string layerWindowsName = "Windows";

    public static readonly string layerWindowsHUDName = "WindowsHUD";

    /// <summary>
    /// Set in Awake from the built-in layer names; 0 until then.
    /// </summary>
    public static int defaultLayerID; 

    public static int ignoreRaycastLayerID; 

    /// <summary>
    /// Built in Awake with a reserved index; null until then.
    /// </summary>
    public static TileOption flowerTileOption;

    public static TileOption rabbitTileOption;

    public static readonly int maxStarsPerLevel = 3;

    public static readonly int levelsCountInChapter = 24;

    public static readonly int chaptersCountInCase = 3;

    /// <summary>
    /// Static readonly fields initialise in textual order, so these derived counts must stay below
    /// their inputs. 3 stars × 24 levels give 72 per chapter, and × 3 chapters give 216 per case.
    /// Moved above their inputs, they would read zeros.
    /// </summary>
    public static readonly int starsCountInChapter = maxStarsPerLevel * levelsCountInChapter;

    public static readonly int starsCountInCase = starsCountInChapter * chaptersCountInCase;

    
    [NotNull]
    public ParticleSystem disappearEffectPrefab;

    [NotNull]
    public GameObject scoreEffectPrefab;

    [NotNull]
    public GameObject highlighteEffectPrefab;

    [NotNull]
    public GameObject lightningEffectPrefab;

    public string effectAppear = "appear";

    public string effectIdle = "idle";

    public string effectWarning = "warning";

    public string effectWarningLast = "warning_last";

    [NotNull]
    public ParticleSystem freezeEffectPrefab;

    [NotNull]
    public GameObject freezeBackEffectPrefab;

    [NotNull]
    public ParticleSystem freezedEffectPrefab;

    [NotNull]
    public ParticleSystem shuffleEffectPrefab;

    [NotNull]
    public GameObject rabbitEffectPrefab;

    [NotNull]
    public GameObject timerBonusEffectPrefab;

    [NotNull]
    public GameObject timerBonusApplyEffectPrefab;

    [NotNull]
    public Sprite rabbitSprite; 

    [NotNull]
    public Sprite flowerSmallSprite; 

    [NotNull]
    public Sprite flowerBigSprite; 

    [NotNull]
    public ParticleSystem timerEffectPrefab;

    [NotNull]
    public GameObject lightEffectPrefab;

    [NotNull]
    public GameObject flowerEffectPrefab;

    [NotNull]
    public GameObject infectionEffectPrefab;

    [NotNull]
    public GameObject flowerBackEffectPrefab;

    [NotNull] 
    public ParticleSystem timeBonusEffectPrefab;

    [NotNull]
    public GameObject starBarEffectPrefab;

    public int timeBonusIntervalMin = 100;

    public int timeBonusIntervalMax = 300;

    public int timeBonusTimeDelta = 30000;

    /// <summary>
    /// The inspector limits this value to between 1 and 5.
    /// </summary>
    [Range(1f, 5f)]
    public float timeBonusSpeedUpCoef = 2f;

    public int preLevelDialogAutoOpenPause = 750;

    public Color puzzleElementColor;
    
    public Vector3 tutorialTileMaskOffset = new Vector3(.5f, .5f);

    public Vector3 tutorialTileMaskExpand = new Vector3(.5f, .5f);

    public Vector3 timerBonusEffectOffsets = new Vector3(-3f, 0f, 0f);

    public Vector3 timeBonusEffectOffsets = new Vector3(0f, -3f, 0f);

    /// <summary>
    /// Evaluates to 4.
    /// </summary>
    public float appearOffsetMultiplier = .04f * 100;

    public float appearOffsetDispersion = .5f;

    public float appearCurveDispersion = .5f;
        
    public float appearInterval = 9f;

    [NotNull]
    public Tile tilePrefab;

    public float lightningInterval = .2f;

    public float lightningDisappearDelay = .5f;

    [Range(1, 5)]
    public int lightningPairsCount = 5;

    /// <summary>
    /// The inspector limits this value to between 1 and 3.
    /// </summary>
    [Range(1, 3)]
    public int starsForMysteryBox = 3;

    public int goalDelay = 250;

    public int gameHUDDelay = 500;

    public int tileBonusEffectDelayOnStart = 1000;

    public int tileBonusEffectDelayOnComplete = 1500;

    public int timeBonusDelay = 1000;

    public int timerBonusMoveDelay = 500;
        
    public float wallFadeEffectDuration = 1f;

    public float emotionTransitionDuration = .5f;

    public bool alwaysShowCharacterEmotionTransitionInDialogs = true;

    public TrajectoryParameters clueItemMoveParameters = new TrajectoryParameters(750, EasingFunction.Ease.Linear);

    public TrajectoryParameters shuffleParametersAway = new TrajectoryParameters(800,
      EasingFunction.Ease.EaseInSine);

    public TrajectoryParameters shuffleParametersBack = new TrajectoryParameters(1200,
      EasingFunction.Ease.EaseOutSine);

    public TrajectoryParameters appearParameters = new TrajectoryParameters(300, EasingFunction.Ease.EaseOutQuint);

    [UnityEngine.SerializeField]
    public LevelTypeDesc[] LevelTypesDesc;

    public TrajectoryParameters moveTileEffectParameters = new TrajectoryParameters(750, EasingFunction.Ease.Linear);

    public TrajectoryParameters timeBonusEffectParameters = new TrajectoryParameters(750, EasingFunction.Ease.Linear);
    
    public CaseDesc[] cases;

    /// <summary>
    /// Private but serialized, so it is edited in the inspector and read only through
    /// GetConsumableSettings.
    /// </summary>
    [SerializeField]
    private ConsumableSettings[] consumableSettings = new ConsumableSettings[0];

    [SerializeField]
    private PowerUpSettings[] powerUpSettings = new PowerUpSettings[0];

    [NotNull]
    public TileSet[] tileSets;

    public int highlightBlockedMatchCountCooldown = 6;

    public int secondsLeftForPlayingSoundFx = 15;

    /// <summary>
    /// Finds the component in the scene and caches it. Unity's overloaded bool check also treats a
    /// destroyed cached object as missing, so the search runs again. With no component in the scene
    /// it logs an error and returns null.
    /// </summary>
    public static GameplaySettings Instance 
    {
      get 
      {
        if (!instance)
        {
          instance = FindObjectOfType<GameplaySettings>();
          if (!instance)
          {
            Debug.LogError("There needs to be One active GameplaySettings script on a GameObject in your scene.");
          }
        }
        return  instance;
      }
    }

    public override string SharedConfigName
    {
      get { return "Common"; }
    }

    public ConsumableSettings GetConsumableSettings(ConsumableType type)
    {
      // Returns the first entry whose type matches, or the default when none does. Later
      // duplicates are ignored.
      return consumableSettings.FirstOrDefault(s => s.type == type);
    }

    public PowerUpSettings GetPowerUpSettings(ConsumableType type)
    {
      return powerUpSettings.FirstOrDefault(s => s.type == type);
    }

    public TileSet GetTileSet(ConsumableType type)
    {
      // Unlike the two getters above, First throws InvalidOperationException when no tile set has
      // the type.
      return tileSets.First(t => t.type == type);
    }

    private void Awake()
    {
      // NameToLayer returns -1 for a name that is not a defined layer.
      defaultLayerID       = LayerMask.NameToLayer("Default");
      ignoreRaycastLayerID = LayerMask.NameToLayer("Ignore Raycast");
      
      // The sprites are read through Instance, so if there are several components, the cached one
      // supplies them. Weight 0 and a null letter match how TileSetSettings builds its options.
      flowerTileOption = new TileOption(TileOption.flowerTileOptionIndex, new [] { Instance.flowerSmallSprite}, '\0', 0, TileSuitType.GrowingFlower);
      rabbitTileOption = new TileOption(TileOption.rabbitTileOptionIndex, new [] { Instance.rabbitSprite}, '\0', 0, TileSuitType.Rabbit);
    }
  }
}
