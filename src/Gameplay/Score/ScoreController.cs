/*
 * Keeps the level score, its tile and time bonus parts, the earned stars and the progress toward
 * the third star, all driven by events. Level setup clears the totals and reads the star
 * thresholds. Each tile match adds points scaled by the ComboController multiplier and may promote
 * the combo; each time bonus adds a share of the first-star score. After every change it
 * recomputes progress and stars and broadcasts EvScoreChanged. Sync request objects are answered
 * by writing the thresholds, the match score or the final totals into them.
 */
using System.Linq;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Diagnostics;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    [System.Serializable]
    public class SpecialTileScoreBonus
    {
        public TileType type;
        /// <summary>
        /// Used for each tile of the matching type instead of scoreForMatch.
        /// </summary>
        public int scoreBonus = 500;
    }
    
    [RequireComponent(typeof(ComboController))]
    public class ScoreController : MonoBehaviour
    {
        private int score;
        /// <summary>
        /// tileBonus and timeBonus are parts of score, so the base score is score minus both.
        /// </summary>
        private int tileBonus;
        private int timeBonus;
        private int starsCount;
        private float progress;
        private int scoreFor1stStar;
        private int scoreFor2ndStar;
        private int scoreFor3rdStar;
        private ComboController combo;

        public int scoreForMatch = 50;
        public SpecialTileScoreBonus[] specialTileScoreBonus = new SpecialTileScoreBonus[0];
        
        private float timeBonusCoef = 1;

        private void Awake()
        {
            combo = GetComponent<ComboController>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvSetupLevel>(OnSetupLevel);
            EventManager.Subscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
            EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Subscribe<EvTimeBonus>(OnTimeBonus);
            EventManager.Subscribe<SyncScoreOnLevelCompleted>(OnSyncScoreOnLevelCompleted);
            EventManager.Subscribe<SyncScoreConfig>(OnSyncScoreConfig);
            EventManager.Subscribe<EvGameModeStatusChanged>(OnGameModeStatusChanged);
            EventManager.Subscribe<SyncRequestProgressParams>(OnSyncRequestProgressParams);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvSetupLevel>(OnSetupLevel);
            EventManager.Unsubscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Unsubscribe<EvTimeBonus>(OnTimeBonus);
            EventManager.Unsubscribe<SyncScoreOnLevelCompleted>(OnSyncScoreOnLevelCompleted);
            EventManager.Unsubscribe<SyncScoreConfig>(OnSyncScoreConfig);
            EventManager.Unsubscribe<EvGameModeStatusChanged>(OnGameModeStatusChanged);
            EventManager.Unsubscribe<SyncRequestProgressParams>(OnSyncRequestProgressParams);
        }

        private void OnSyncRequestProgressParams(SyncRequestProgressParams ev)
        {
            // The caller reads the thresholds back from the same request object after the
            // broadcast, as StarProgressBar does on enable.
            ev.progress = new StarProgressParams(scoreFor1stStar, scoreFor2ndStar, scoreFor3rdStar);
        }

        private void OnGameModeStatusChanged(EvGameModeStatusChanged ev)
        {
            // Turning the combo component off makes it reset to x1 in its OnDisable.
            combo.enabled = ev.enabled;
        }

        private void OnSetupLevel(EvSetupLevel ev)
        {
            score = 0;
            tileBonus = 0;
            timeBonus = 0;
            starsCount = 0;
            progress = 0;

            var level = ev.chapterModel.levels.levels[ev.levelIndex];
            var config = ev.chapterModel.GetLevelConfigOrNull(ev.levelIndex);
            if (config != null)
            {
                // Without the override, the first star needs one plain match score per layout
                // entry: for example 40 entries at 50 points gives 2000.
                scoreFor1stStar = config.overrideScoreForFirstStar
                    ? config.scoreForFirstStar
                    : level.layout.Length * scoreForMatch;

                scoreFor2ndStar = config.scoreForSecondStar;
                scoreFor3rdStar = config.scoreForThirdStar;
            }
            else
            {
                // The thresholds keep whatever values they held before this setup.
                Debug.LogWarningFormat("Level config not found {0}", ev.levelIndex);
            }
            
            timeBonusCoef = level.timeBonusCoef;
        }

        private void OnGameHUDEnabled(EvGameHUDEnabled ev)
        {
            ReportScoreUpdate();
        }

        private void ReportScoreUpdate()
        {
            EventManager.Broadcast(new EvScoreChanged(progress, starsCount, score));
        }

        private void OnSyncScoreConfig(SyncScoreConfig ev)
        {
            ev.scoreForMatch = scoreForMatch;
        }

        private void OnSyncScoreOnLevelCompleted(SyncScoreOnLevelCompleted ev)
        {
            LogUtils.LogInfo($"Base score: {score - tileBonus - timeBonus}");
            LogUtils.LogInfo($"Score for tile bonus: {tileBonus}");
            LogUtils.LogInfo($"Score for time bonus: {timeBonus}");
            LogUtils.LogInfo($"Full score: {score}");
            
            // A finished level that reached no threshold still gets one star, with progress set to
            // the first threshold's share of the third, such as 2000 / 6000 = 0.33. The updated
            // values are broadcast before being copied out.
            if (!ev.levelFailed && starsCount == 0)
            {
                progress = (float) scoreFor1stStar / scoreFor3rdStar;
                starsCount = 1;
                
                ReportScoreUpdate();
            }
            
            ev.score = score;
            ev.tileBonus = tileBonus;
            ev.timeBonus = timeBonus;
            ev.starsCount = starsCount;
            ev.progress = progress;
        }

        private int GetSpecialTileScoreBonus(TileType tileType)
        {
            // The first entry with a matching type wins; types with no entry score scoreForMatch.
            var value = specialTileScoreBonus.FirstOrDefault(s => s.type == tileType);
            return value == null ? scoreForMatch : value.scoreBonus;
        }

        private void OnTilesMatched(EvTilesMatched ev)
        {
            var scoreDelta = GetSpecialTileScoreBonus(ev.tiles.Item1.TileType)
                             + GetSpecialTileScoreBonus(ev.tiles.Item2.TileType);
            
            // Two plain tiles at 50 each under x3 give (50 + 50) * 3 = 300.
            scoreDelta *= combo.Multiplier;
            
            EventManager.Broadcast(new EvTilesMatchStatistics(ev.tiles, ev.reason, scoreDelta, combo.Multiplier));

            PlayScoreEffect(ev.tiles.Item1, scoreDelta);

            // Only matches without a reason promote the combo, and only after scoring, so the
            // match that raises the multiplier is still paid at the old one.
            if (ev.reason == MatchReason.None)
            {
                combo.OnMatchHappens();
            }

            if (ev.reason == MatchReason.TileBonus)
            {
                tileBonus += scoreDelta;
            }
            
            score += scoreDelta;
            // Progress is the score's share of the third-star threshold and may exceed 1; a
            // threshold of zero or less yields 0.
            progress = scoreFor3rdStar <= 0 ? 0 : (float) score / scoreFor3rdStar;
            UpdateStarsCount();
            
            ReportScoreUpdate();
        }

        private void OnTimeBonus(EvTimeBonus ev)
        {
            // The fractional part is dropped; a ratio of 0.5 with coefficient 1 and a first-star
            // score of 2000 adds 1000.
            var deltaScore = (int) (ev.timeProgress * timeBonusCoef * scoreFor1stStar);

            score += deltaScore;
            timeBonus += deltaScore;
            progress = scoreFor3rdStar <= 0 ? 0 :(float) score / scoreFor3rdStar;
            UpdateStarsCount();

            ReportScoreUpdate();
        }

        private void UpdateStarsCount()
        {
            // Checked from the highest threshold down so the largest one reached wins; a score
            // below the first threshold leaves the count as it was.
            if (score >= scoreFor3rdStar)
            {
                starsCount = 3;
            }
            else if (score >= scoreFor2ndStar)
            {
                starsCount = 2;
            }
            else if (score >= scoreFor1stStar)
            {
                starsCount = 1;
            }
        }

        private static void PlayScoreEffect(Tile tile, int delta)
        {
            // Spawns a floating "+delta" text at the first tile's centre, drawn on the layer above
            // the HUD.
            var effect = Instantiate(
                GameplaySettings.Instance.scoreEffectPrefab,
                tile.Bounds().center,
                Quaternion.identity
            );

            effect.GetComponentInChildren<MeshRenderer>().sortingLayerName = GameplaySettings.layerOverhudName;
            effect.GetComponentInChildren<TextMesh>().text = "+" + delta;
        }
    }
}
