/*
 * Drives one level from setup to teardown, mostly by reacting to EventManager events and queuing
 * commands on its own Executor. OnSetupLevel reads the level's config and stats, then queues a
 * chain of steps: instantiate the level, its mechanic controller and any feature UI, activate the
 * field, show the goal and HUD, set LevelActive, unlock input and start a countdown. While the
 * countdown runs, OnUpdate reports the time left and may switch the music near the end. The first
 * EvLevelGoalReached while active leads to CompleteLevel, which queues the results sequence and,
 * on success, the tile and time bonuses. BroadcastLevelCompleted then sends the final stats.
 * EvDeactivateLevel destroys the instance and queues the UI, music and camera teardown, and the
 * Sync handlers answer queries by filling in the event object they receive.
 */
using System;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Goal;
using Assets.Scripts.UI.Windows.LevelResults;
using Assets.Scripts.UI.Windows.NoMoves;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Cache;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Executor.Conditions;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine;
using UECommands = Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts.Gameplay.Core {
    public class LevelController : MonoBehaviour {
        /// <summary>
        /// Makes sure only one goal event per level starts completion. It is reset in OnSetupLevel
        /// and set in OnLevelGoalReached.
        /// </summary>
        private bool levelCompletionScheduled;
        /// <summary>
        /// Set from the goal event, then read when CompleteLevel builds its commands and again in
        /// BroadcastLevelCompleted.
        /// </summary>
        private bool levelFailed;
        /// <summary>
        /// Elapsed milliseconds, taken from the timer in DestroyTimer. It is divided by 1000 for
        /// the reported stats, and OnRefillTimer lowers it when no timer exists.
        /// </summary>
        private int timeSpend;

        /// <summary>
        /// Null until the queued StartTimer runs and again after DestroyTimer. It stays null for
        /// the whole level when the config disables the timer.
        /// </summary>
        [CanBeNull]
        private Timer timerOrNull;

        /// <summary>
        /// Milliseconds, for example a 90 second config gives 90000. It is 0 when the timer is
        /// disabled.
        /// </summary>
        private int timeToComplete;
        /// <summary>
        /// Number of entries in the level prefab's layout. It is the denominator for the tiles-left
        /// percentage in OnUpdate.
        /// </summary>
        private int tilesToCollect;
        private Executor executor;
        /// <summary>
        /// Assigned inside a queued command, so it stays null until the executor reaches the
        /// instantiation step.
        /// </summary>
        private Level levelOrNull;
        private GameObject featureUIOrNull;
        private ElementId id;
        /// <summary>
        /// Read from the stored stats at setup. BroadcastLevelCompleted reports it plus one.
        /// </summary>
        private int attemptsCount;
        private MechanicControllerBase mechanicControllerOrNull;

        private bool levelActive;

        /// <summary>
        /// The setter broadcasts EvLevelStateChanged on every assignment, even when the value does
        /// not change.
        /// </summary>
        private bool LevelActive {
            get { return levelActive; }
            set {
                levelActive = value;
                EventManager.Broadcast(new EvLevelStateChanged(levelActive));
            }
        }

        /// <summary>
        /// Awake runs before OnEnable, so the executor exists before any subscribed handler can
        /// queue commands on it.
        /// </summary>
        private void Awake() {
            executor = new Executor(nameof(LevelController));
        }

        private void OnEnable() {
            EventManager.Subscribe<EvLevelGoalReached>(OnLevelGoalReached);
            EventManager.Subscribe<EvRefillTimer>(OnRefillTimer);
            EventManager.Subscribe<EvSetupLevel>(OnSetupLevel);
            EventManager.Subscribe<EvDeactivateLevel>(OnDeactivateLevel);
            EventManager.Subscribe<EvNoMoves>(OnNoMoves);
            EventManager.Subscribe<SyncLevelTime>(OnSyncLevelTime);
            EventManager.Subscribe<SyncCurrentActiveLevel>(OnSyncCurrentActiveLevel);
            EventManager.Subscribe<SyncLevelState>(OnSyncLevelState);
            EventManager.Subscribe<SyncNeedOpenWindowOnBackButton>(OnButtonUp);
        }
        
        private void OnDisable() {
            EventManager.Unsubscribe<EvLevelGoalReached>(OnLevelGoalReached);
            EventManager.Unsubscribe<EvRefillTimer>(OnRefillTimer);
            EventManager.Unsubscribe<EvSetupLevel>(OnSetupLevel);
            EventManager.Unsubscribe<EvDeactivateLevel>(OnDeactivateLevel);
            EventManager.Unsubscribe<EvNoMoves>(OnNoMoves);
            EventManager.Unsubscribe<SyncLevelTime>(OnSyncLevelTime);
            EventManager.Unsubscribe<SyncCurrentActiveLevel>(OnSyncCurrentActiveLevel);
            EventManager.Unsubscribe<SyncLevelState>(OnSyncLevelState);
            EventManager.Unsubscribe<SyncNeedOpenWindowOnBackButton>(OnButtonUp);
            // Also records the elapsed time into timeSpend before the timer goes away.
            DestroyTimer();
        }
        /// <summary>
        /// Adds the pause window to the caller's list only while a level is playable.
        /// </summary>
        private void OnButtonUp(SyncNeedOpenWindowOnBackButton ev) {
            if (LevelActive) {
                ev.list.Add(WindowID.Pause);
            }
        }

        /// <summary>
        /// Disposes the executor before destroying the level content and the timer.
        /// </summary>
        private void OnDestroy() {
            executor.Dispose();
            DisposeContent();
        }

        private void OnSyncLevelState(SyncLevelState ev) {
            ev.active = LevelActive;
        }
      

        /// <summary>
        /// Answers only while a level instance exists. Without a running timer, both the time left
        /// and the total equal timeToComplete, so a level that has not started yet reads as full
        /// time.
        /// </summary>
        private void OnSyncLevelTime(SyncLevelTime ev) {
            if (levelOrNull) {
                ev.success = true;
                ev.timeLeft = timerOrNull == null ? timeToComplete : timerOrNull.EstimatedTime;
                ev.timeToComplete = timerOrNull == null ? timeToComplete : timerOrNull.Duration;

            }
        }

        /// <summary>
        /// State fields are set right away. Everything else is only queued and runs later, so
        /// levelOrNull and mechanicControllerOrNull are still null when this method returns.
        /// </summary>
        private void OnSetupLevel(EvSetupLevel ev) {
            id = new ElementId(ev.chapterModel.caseIndex, ev.chapterModel.chapterIndex,
                ev.levelIndex);
            Level levelPrefab = ev.chapterModel.levels.levels[ev.levelIndex];
            SharedLevelConfig levelConfig = ev.chapterModel.GetLevelConfigOrNull(ev.levelIndex);
            // Cleared here so that a new level can complete again after the previous one.
            levelCompletionScheduled = false;
            attemptsCount = EventManager.SyncBroadcast(new SyncLevelStats(id)).levelStats.attemptsCount;
            tilesToCollect = levelPrefab.layout.Length;
            timeToComplete = (levelConfig.disableTimer == false) ? levelConfig.timeToCompleteInSeconds * 1000 : 0;
            executor.AddCommand(new CmdBroadcastEvent<EvGameModeStatusChanged>(new EvGameModeStatusChanged(true)));
            executor.AddCommand(new CmdSetupCamera(new Vector3(0, 0, -10), 9f));
            // Each wait for an instantiation event is placed in the same parallel group as the
            // Instantiate call it belongs to, and is added before that call.
            UECommands.CmdParallel cmdParallelWait = new UECommands.CmdParallel();
            cmdParallelWait.AddCommand(new CmdWaitEvent<EvFieldInstantiated>());
            cmdParallelWait.AddCommand(new CmdInvokeUnityAction(() => { levelOrNull = Instantiate(levelPrefab); }));
            cmdParallelWait.AddCommand(new CmdWaitEvent<EvMechanicControllerInstantiated>());
            cmdParallelWait.AddCommand(
                new CmdInvokeUnityAction(() => { mechanicControllerOrNull = Instantiate(levelPrefab.ControllerPrefab); }));
            // Feature UI is created only when the prefab has one and a feature zone transform is
            // returned. It is awaited only if it contains a CollectPuzzleBase. If the zone is
            // missing, a warning is logged and no feature UI is created.
            if (levelPrefab.featurePrefabUI) {
                Transform featureZoneTransform =
                    EventManager.SyncBroadcast(new SyncFeatureZoneTransform()).transformOrNull;
                if (featureZoneTransform != null) {
                    if (levelPrefab.featurePrefabUI.GetComponentInChildren<CollectPuzzleBase>()) {
                        cmdParallelWait.AddCommand(new CmdWaitEvent<EvFeatureUIInstantiated>());
                    }
                    cmdParallelWait.AddCommand(new CmdInvokeUnityAction(() =>
                        {
                            featureUIOrNull =
                                Instantiate(levelPrefab.featurePrefabUI,
                                    featureZoneTransform);
                        }
                    ));
                }
                else {
                    Debug.LogWarning("Feature zone not found");
                }
            }
            executor.AddCommand(cmdParallelWait);
            if (!levelPrefab.hideBackground) {
                executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(new EvToggleUI(UIVisibilityGroup.GameFieldBackground, true, true)));
            }
            executor.AddCommand(new CmdBroadcastEvent<EvToggleGameTimerView>(new EvToggleGameTimerView(!levelConfig.disableTimer)));
            if (levelConfig.disableTimer == false) {
                executor.AddCommand(new CmdBroadcastEvent<EvLevelTimeChanged>(new EvLevelTimeChanged(timeToComplete, timeToComplete)));
            }
            // A fixed 100 ms pause.
            executor.AddCommand(new CmdPause((int)(0.1f * 1000)));
            // The lambda reads levelOrNull when it runs, after the earlier group has assigned it.
            // It broadcasts EvActivateField while EvActivateLevel is being awaited.
            UECommands.CmdParallel cmdParallel = new UECommands.CmdParallel();
            cmdParallel.AddCommand(new CmdWaitEvent<EvActivateLevel>());
            cmdParallel.AddCommand(new CmdInvokeUnityAction(() =>
            {
                EventManager.Broadcast(new EvActivateField(levelOrNull, levelConfig, ev.chapterModel, attemptsCount));
            }));
            executor.AddCommand(cmdParallel);
            
            // Once the field is activated, tiles are shown, the goal notification appears after
            // goalDelay, and the HUD is enabled after gameHUDDelay. The HUD branch also waits for
            // EvGameHUDEnabled.
            cmdParallel = new UECommands.CmdParallel();
            cmdParallel.AddCommand(new CmdWaitEvent<EvFieldActivated>());
            cmdParallel.AddCommand(new CmdBroadcastEvent<EvShowTiles>(new EvShowTiles()));
            CmdSequence goalSequence = new CmdSequence();
            goalSequence.AddCommand(new CmdPause(GameplaySettings.Instance.goalDelay));
            goalSequence.AddCommand(new CmdShowWindow<GoalNotification, GoalNotificationInfo>(WindowID.GoalNotification,
                new GoalNotificationInfo(id, true, false)));
            cmdParallel.AddCommand(goalSequence);
            CmdSequence gameHudSequence = new CmdSequence();
            gameHudSequence.AddCommand(new CmdPause(GameplaySettings.Instance.gameHUDDelay));
            gameHudSequence.AddCommand(new CmdBroadcastEvent<EvToggleUI>(new EvToggleUI(UIVisibilityGroup.GameHUD, true, false)));
            gameHudSequence.AddCommand(new CmdWaitEvent<EvGameHUDEnabled>());
            cmdParallel.AddCommand(gameHudSequence);
            executor.AddCommand(cmdParallel);
            executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(levelPrefab.musicTheme)));
            // This is the only place LevelActive becomes true. Goal events that arrive before this
            // step are ignored by OnLevelGoalReached.
            executor.AddCommand(new CmdInvokeUnityAction(() => { LevelActive = true; }));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, false)));
            // Only a timed level gets a Timer, and the Timer is what drives OnUpdate and
            // OnTimeExpired.
            if (levelConfig.disableTimer == false) {
                executor.AddCommand(new CmdInvokeUnityAction(StartTimer));
            }
            // The time is sent in seconds, for example 90000 ms becomes 90.
            executor.AddCommand(new CmdBroadcastEvent<EvLevelStarted>(new EvLevelStarted(
                id, tilesToCollect, timeToComplete / 1000)));
        }

        /// <summary>
        /// Content is destroyed at once, not queued. The rest of the teardown goes through the
        /// executor, ending with the camera size back at 5.12 (setup uses 9) and
        /// EvLevelDeactivated.
        /// </summary>
        private void OnDeactivateLevel(EvDeactivateLevel ev) {
            DisposeContent();
            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(new EvToggleUI(UIVisibilityGroup.GameHUD, false, false)));
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true, false));
            executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(MusicTheme.None)));
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.GameFieldBackground, false, false));
            executor.AddCommand(new CmdBroadcastEvent<EvDeactivateField>(new EvDeactivateField()));
            executor.AddCommand(new CmdBroadcastEvent<EvGameModeStatusChanged>(new EvGameModeStatusChanged(false)));
            executor.AddCommand(new CmdSetupCamera(new Vector3(0, 0, -10), 5.12f));
            executor.AddCommand(new CmdBroadcastEvent<EvLevelDeactivated>());
        }

        /// <summary>
        /// Calls Clear on the level before destroying its GameObject. Nulling the fields makes
        /// OnSyncLevelTime and OnSyncCurrentActiveLevel report no level. The mechanic controller is
        /// handled separately by DisposeController.
        /// </summary>
        private void DisposeContent() {
            if (featureUIOrNull) {
                Destroy(featureUIOrNull);
                featureUIOrNull = null;
            }
            if (levelOrNull) {
                levelOrNull.Clear();
                Destroy(levelOrNull.gameObject);
                levelOrNull = null;
            }
            DestroyTimer();
        }

        /// <summary>
        /// Runs as the timer's update callback, so timerOrNull is set whenever this method runs.
        /// </summary>
        private void OnUpdate() {
            EventManager.Broadcast(new EvLevelTimeChanged(timerOrNull.EstimatedTime, timeToComplete));
            if (levelOrNull != null) {
                // The time rule takes precedence over the tiles rule, which is checked only when
                // the time rule does not apply. Example: 18000 of 90000 ms left is 20%, which is
                // below a threshold of 25, so the theme switches. The broadcast repeats on every
                // update while the value stays under the threshold.
                if (timeToComplete > 0 && levelOrNull.overrideMusicThemeOnTimeLeft &&
                    (timerOrNull.EstimatedTime/(float) timeToComplete)*100 <
                    levelOrNull.percentageOfTimeLeftForMusicSwitch) {
                    EventManager.Broadcast(new EvSwitchMusicTheme(levelOrNull.musicThemeAtEndOfLevel, true));
                }
                else if (levelOrNull.overrideMusicThemeOnTilesLeft && tilesToCollect > 0) {
                    // Example: 40 tiles left of 200 is 20%. The division is guarded by
                    // tilesToCollect > 0.
                    SyncTilesCount ev = EventManager.SyncBroadcast(new SyncTilesCount());
                    if ((ev.tilesCount/(float) tilesToCollect)*100 <
                        levelOrNull.percentageOfTilesLeftForMusicSwitch) {
                        EventManager.Broadcast(new EvSwitchMusicTheme(levelOrNull.musicThemeAtEndOfLevel, true));
                    }
                }
            }
        }

        /// <summary>
        /// Duration is timeToComplete in ms. Expiry calls OnTimeExpired and each tick calls
        /// OnUpdate.
        /// </summary>
        private void StartTimer() {
            timerOrNull = new Timer(TimerType.GameLogic,
                timeToComplete,
                OnTimeExpired, OnUpdate);
        }

        /// <summary>
        /// Returns at once when there is no timer, so repeated calls keep the timeSpend captured by
        /// the first call.
        /// </summary>
        private void DestroyTimer() {
            if(timerOrNull==null) {
                return;
            }
            timeSpend = timerOrNull.ElapsedTime;
            timerOrNull.Dispose();
            timerOrNull = null;
        }

        /// <summary>
        /// Accepts only the first goal event while the level is active. The mechanic controller is
        /// destroyed immediately, before any completion command runs.
        /// </summary>
        private void OnLevelGoalReached(EvLevelGoalReached ev) {
            if (LevelActive && levelCompletionScheduled == false) {
                levelFailed = !ev.goalReached;
                DisposeController();
                levelCompletionScheduled = true;
                CompleteLevel();
            }
        }

        /// <summary>
        /// Closes other windows, opens the out-of-time window and pushes zero time left to
        /// listeners.
        /// </summary>
        private void OnTimeExpired() {
            ShowNotification(WindowID.OutOfTime);
            EventManager.Broadcast(new EvLevelTimeChanged(0, timeToComplete));
        }

        /// <summary>
        /// Passes the power-up type from the event on to the no-moves window.
        /// </summary>
        private static void OnNoMoves(EvNoMoves ev) {
            Window outOfMovesWindow = ShowNotification(WindowID.OutOfMoves);
            outOfMovesWindow.GetComponent<NoMovesWindow>().powerUpType = ev.powerUpType;
        }

        private void OnSyncCurrentActiveLevel(SyncCurrentActiveLevel ev) {
            ev.success = levelOrNull != null;
            ev.id = id;
        }

        /// <summary>
        /// Closes all windows before opening the requested one, then returns the opened window from
        /// the synchronous reply.
        /// </summary>
        private static Window ShowNotification(WindowID id) {
            EventManager.Broadcast(new EvCloseAllWindows());
            return EventManager.SyncBroadcast(new SyncOpenWindow(id)).window;
        }

        private void DisposeController() {
            if (mechanicControllerOrNull) {
                Destroy(mechanicControllerOrNull.gameObject);
                mechanicControllerOrNull = null;
            }
        }

        /// <summary>
        /// LevelActive turns false immediately, which also stops the pause window from being
        /// offered. The queued DestroyTimer comes before the bonus commands, so their run-time
        /// conditions see the final timeSpend.
        /// </summary>
        private void CompleteLevel() {
            LevelActive = false;
            UECommands.CmdParallel cmdParallel = new UECommands.CmdParallel();
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked,
                true)));
            executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(MusicTheme.None)));
            executor.AddCommand(new CmdCloseAllWindows());
            executor.AddCommand(new CmdInvokeUnityAction(DestroyTimer));
            cmdParallel.AddCommand(new CmdShowWindow<GoalNotification, GoalNotificationInfo>(WindowID.GoalNotification,
                new GoalNotificationInfo(id, false, levelFailed)));
            CmdSequence completeEventSequence = new CmdSequence();
            // The wait for field choreography is inserted only if that lock mode is active when
            // the condition is checked. After the wait, EvCompleteLevel is broadcast alongside the
            // goal notification in completion mode.
            completeEventSequence.AddCommand(new CmdIF(
                new ConditionLockMode(Mode.FieldChoreograpyPlaying, true),
                new CmdWaitLockMode(Mode.FieldChoreograpyPlaying, false)));
            completeEventSequence.AddCommand(new CmdBroadcastEvent<EvCompleteLevel>(new EvCompleteLevel(levelFailed)));

            cmdParallel.AddCommand(completeEventSequence);
            executor.AddCommand(cmdParallel);
            // On success, the delayed failed-screen transaction is removed right away rather than
            // queued.
            if (levelFailed == false) {
                EventManager.Broadcast(new EvRemoveDelayedTransaction(PlayerDataUpdateReason.LevelComplete, PlayerDataUpdateLocation.FailedScreen));
                CmdSequence cmdTileBonusWithWindow = new CmdSequence();
                UECommands.CmdParallel cmdTileBonusWithWindowParallel = new UECommands.CmdParallel();
                CmdSequence cmdTileBonusWindowSequence = new CmdSequence();
                cmdTileBonusWindowSequence.AddCommand(new CmdShowWindow(WindowID.TileBonusNotification, false));
                cmdTileBonusWindowSequence.AddCommand(new CmdWaitEvent<EvBonusAnimationComplete>());
                cmdTileBonusWithWindowParallel.AddCommand(cmdTileBonusWindowSequence);
                CmdSequence topParticleEffectSequence = new CmdSequence();
                topParticleEffectSequence.AddCommand(new CmdPause(GameplaySettings.Instance.tileBonusEffectDelayOnStart));
                topParticleEffectSequence.AddCommand(new CmdTileBonus());
                topParticleEffectSequence.AddCommand(new CmdPause(GameplaySettings.Instance.tileBonusEffectDelayOnComplete));
                cmdTileBonusWithWindowParallel.AddCommand(topParticleEffectSequence);
                cmdTileBonusWithWindow.AddCommand(cmdTileBonusWithWindowParallel);
                cmdTileBonusWithWindow.AddCommand(new CmdCloseWindow(WindowID.TileBonusNotification));

                // The tile bonus plays only if tiles remain at the moment this command runs. It
                // shows its window and runs the particle effect with its delays in parallel, then
                // closes the window.
                executor.AddCommand(new CmdIF(
                    new ConditionFunc(() => EventManager.SyncBroadcast(new SyncTilesCount()).tilesCount > 0),
                    cmdTileBonusWithWindow));

                CmdSequence cmdTimeBonusWithWindow = new CmdSequence();
                UECommands.CmdParallel cmdTimeBonusWithWindowParallel = new UECommands.CmdParallel();
                CmdSequence cmdTimeBonusWindowSequence = new CmdSequence();
                cmdTimeBonusWindowSequence.AddCommand(new CmdShowWindow(WindowID.TimeBonusNotification, false));
                cmdTimeBonusWindowSequence.AddCommand(new CmdWaitEvent<EvBonusAnimationComplete>());
                cmdTimeBonusWithWindowParallel.AddCommand(cmdTimeBonusWindowSequence);
                CmdSequence cmdTimeBonusAnimationAndTimeSequence = new CmdSequence();
                cmdTimeBonusAnimationAndTimeSequence.AddCommand(
                    new CmdBroadcastEvent<EvActivateTimeBonus>(new EvActivateTimeBonus(timeToComplete, timeSpend)));
                cmdTimeBonusAnimationAndTimeSequence.AddCommand(new CmdWaitEvent<EvTimeBonusComplete>());
                cmdTimeBonusAnimationAndTimeSequence.AddCommand(new CmdPause(GameplaySettings.Instance.timeBonusDelay));
                cmdTimeBonusWithWindowParallel.AddCommand(cmdTimeBonusAnimationAndTimeSequence);
                cmdTimeBonusWithWindow.AddCommand(cmdTimeBonusWithWindowParallel);
                cmdTimeBonusWithWindow.AddCommand(new CmdCloseWindow(WindowID.TimeBonusNotification));

                // The time bonus needs a level instance that is still alive, a timer not disabled
                // in that level, and time left over. Example: 60000 ms spent of 90000 runs the
                // bonus, while 90000 of 90000 skips it.
                executor.AddCommand(new CmdIF(
                    new ConditionFunc(() => levelOrNull && levelOrNull.disableTimer == false && timeSpend < timeToComplete),
                    cmdTimeBonusWithWindow));
            }
            // Input unlocks only after every bonus step has run, and then the final stats are
            // sent.
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked,
                false)));
            executor.AddCommand(new CmdInvokeUnityAction(BroadcastLevelCompleted));
        }

        /// <summary>
        /// Expects levelOrNull to still exist, because keepFeatureBeforeStoryPoint is read from it.
        /// Score and bonuses come from the synchronous score reply, and the time is converted from
        /// ms to seconds.
        /// </summary>
        private void BroadcastLevelCompleted() {
            SyncScoreOnLevelCompleted ev = EventManager.SyncBroadcast(new SyncScoreOnLevelCompleted(levelFailed));
            EventManager.Broadcast(new EvLevelCompleted(id, levelFailed,
                new LevelStats(ev.score, ev.tileBonus,
                    ev.timeBonus, ev.starsCount,
                    timeSpend/1000, attemptsCount+1), levelOrNull.keepFeatureBeforeStoryPoint));
        }

        private void OnRefillTimer(EvRefillTimer ev) {
            if(timerOrNull!=null) {
                // Lowering ElapsedTime adds time left, for example a 10 second refill subtracts
                // 10000. The total is then re-read from the timer's Duration.
                timerOrNull.ElapsedTime -= ev.secondsCount * 1000;
                timeToComplete = timerOrNull.Duration;
                EventManager.Broadcast(new EvLevelTimeChanged(timerOrNull.EstimatedTime, timeToComplete));
            }
            else {
                timeSpend -= ev.secondsCount * 1000;
                // Example: timeToComplete 90000 and timeSpend 60000, with a 10 s refill, makes
                // timeSpend 50000. The total stays max(40000, 90000) = 90000 and 40000 ms left is
                // reported. Once timeSpend turns negative, the total grows, for example -5000
                // gives 95000.
                timeToComplete = Math.Max(timeToComplete - timeSpend, timeToComplete);
                EventManager.Broadcast(new EvLevelTimeChanged(timeToComplete - timeSpend, timeToComplete));
            }
        }
    }
}
