/*
 * Drives the switch between the location map and gameplay levels of one chapter by adding commands
 * to a single Executor in response to EventManager events. Start waits for loading and application
 * setup, initializes the location and camera, then enters location mode. EvSwitchToGameMode leaves
 * location mode and enters game mode. EvLevelCompleted, EvRestartLevel and
 * EvSwitchToLocationSilently tear the level down and either return to the location or start the
 * level again. The shared state is currentChapter (found in Awake), currentLevelIndex (set by
 * EvSetCurrentLevel) and gameState. Story points are queued around the transitions, and Sync*
 * requests are answered at once from the chapter data.
 */
using System;
using System.Linq;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.CameraMotions.Commands;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Story;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Toggle;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Cache;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Executor.Conditions;
using UnityEngine;

namespace Assets.Scripts
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Coarse mode of the controller, read only by OnSyncGameControllerInitialized. Each
        /// assignment happens when the transition method is called, not when its queued commands
        /// finish, so the value names the target mode while that mode's commands are still pending.
        /// </summary>
        enum State
        {
            None,
            Initialized,
            Location,
            Game
        }

        /// <summary>
        /// The one command queue for every transition. Methods only add commands here, so the order
        /// in which the methods are called is the order their steps are added.
        /// </summary>
        private readonly Executor executor = new Executor("GameController");

        private ChapterModel currentChapter;
        /// <summary>
        /// Index of the level within currentChapter. It changes only through EvSetCurrentLevel and
        /// is read when entering game mode, building CurrentLevelId, showing story points and
        /// unlocking pins.
        /// </summary>
        private byte currentLevelIndex;

        private State gameState;

        /// <summary>
        /// Every handler dereferences currentChapter, so the scene must hold a ChapterModel before
        /// any event arrives.
        /// </summary>
        private void Awake()
        {
            currentChapter = FindObjectOfType<ChapterModel>();
        }

        private void OnEnable()
        {
            // Each subscription here is matched by an Unsubscribe in OnDisable. The Sync* handlers
            // answer by writing fields into the event object they receive.
            EventManager.Subscribe<SyncLevelGoal>(OnSyncLevelGoal);
            EventManager.Subscribe<SyncLevelIndexInCase>(OnSyncLevelIndexInCase);
            EventManager.Subscribe<SyncDialogConfig>(OnSyncDialogConfig);
            EventManager.Subscribe<EvSwitchToGameMode>(OnSwitchToGameMode);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Subscribe<EvRestartLevel>(OnRestartLevel);
            EventManager.Subscribe<EvSwitchToLocationSilently>(OnSwitchToLocationSilently);
            EventManager.Subscribe<EvSetCurrentLevel>(OnSetCurrentLevel);
            EventManager.Subscribe<SyncCurrentLevel>(OnSyncCurrentLevel);
            EventManager.Subscribe<SyncCurrentChapter>(OnSyncCurrentChapter);
            EventManager.Subscribe<EvSwitchLocation>(OnChangeCurrentCase);
            EventManager.Subscribe<SyncGameControllerInitialized>(OnSyncGameControllerInitialized);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<SyncLevelGoal>(OnSyncLevelGoal);
            EventManager.Unsubscribe<SyncLevelIndexInCase>(OnSyncLevelIndexInCase);
            EventManager.Unsubscribe<SyncDialogConfig>(OnSyncDialogConfig);
            EventManager.Unsubscribe<EvSwitchToGameMode>(OnSwitchToGameMode);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            EventManager.Unsubscribe<EvRestartLevel>(OnRestartLevel);
            EventManager.Unsubscribe<EvSwitchToLocationSilently>(OnSwitchToLocationSilently);
            EventManager.Unsubscribe<EvSetCurrentLevel>(OnSetCurrentLevel);
            EventManager.Unsubscribe<SyncCurrentLevel>(OnSyncCurrentLevel);
            EventManager.Unsubscribe<SyncCurrentChapter>(OnSyncCurrentChapter);
            EventManager.Unsubscribe<EvSwitchLocation>(OnChangeCurrentCase);
            EventManager.Unsubscribe<SyncGameControllerInitialized>(OnSyncGameControllerInitialized);
        }

        /// <summary>
        /// For both waits, the CmdWaitEvent is wrapped in a CmdIF whose condition queries the
        /// current flag through a synchronous broadcast. Whether the wait takes place therefore
        /// depends on whether loading, or application initialization, has already finished.
        /// </summary>
        private void Start()
        {
            executor.AddCommand(new CmdIF(
                new ConditionFunc(() =>
                {
                    var ev = EventManager.SyncBroadcast(new SyncLoadingcompleted());
                    return ev.completed;
                }, true),
                new CmdWaitEvent<EvLoadingCompleted>()));

            executor.AddCommand(new CmdIF(
                new ConditionFunc(() =>
                {
                    var ev = EventManager.SyncBroadcast(new SyncApplicationControllerInitiled());
                    return ev.initialized;
                }, true),
                new CmdWaitEvent<EvApplicationControllerInitialized>()));

            executor.AddCommand(new CmdBroadcastEvent<EvInitLocation>());
            executor.AddCommand(new CmdBroadcastEvent<EvInitLocationObjects>());
            executor.AddCommand(new CmdSetupCamera(new Vector3(0, 0, -10), 5.12f));

            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, true)));

            // The lambda runs only when the executor reaches it, after location setup, camera
            // setup and the input lock. Initialized is replaced by Location straight away inside
            // EnterLocationMode(true, false), which is the startup entry that focuses the camera
            // and shows the chapter-begin story point.
            executor.AddCommand(new CmdInvokeUnityAction(() =>
            {
                gameState = State.Initialized;
                executor.AddCommand(new CmdBroadcastEvent<EvGameControllerInitialized>());
                EnterLocationMode(true, false);
                executor.AddCommand(new CmdBroadcastEvent<EvStartTutorial>());
            }));
        }

        /// <summary>
        /// Disposes the queue so that no pending transition runs after destruction. It then
        /// broadcasts resets for the back-button lock and the player-input lock.
        /// </summary>
        private void OnDestroy()
        {
            executor.Dispose();
            EventManager.Broadcast(new EvResetMode(Mode.ButtonBackLocked));
            EventManager.Broadcast(new EvResetMode(Mode.PlayerInputLocked));
        }

        /// <summary>
        /// A location switch means loading another chapter's scene; see LoadChapter.
        /// </summary>
        private void OnChangeCurrentCase(EvSwitchLocation ev)
        {
            LoadChapter(ev.caseId, ev.chapterId);
        }

        private void OnSyncCurrentChapter(SyncCurrentChapter ev)
        {
            // Answers with the chapter this scene's ChapterModel describes, not with the chapter
            // of any last EvSwitchLocation.
            ev.caseId = currentChapter.caseIndex;
            ev.chapterId = currentChapter.chapterIndex;
        }

        private void OnSyncCurrentLevel(SyncCurrentLevel ev)
        {
            // The id carries StoryPointType.None, so it names the level itself.
            ev.levelId = CurrentLevelId;
        }

        private void OnSetCurrentLevel(EvSetCurrentLevel ev)
        {
            currentLevelIndex = ev.levelId;
        }

        private void OnSyncDialogConfig(SyncDialogConfig ev)
        {
            // Linear search by dialog id. If nothing matches, ev.cfg is left as the caller set it
            // and only a warning is logged.
            var dialogIndex =
                Array.FindIndex(currentChapter.dialogs.dialogs,
                    (DialogConfig x) => x.id == ev.dialogId);
            if (dialogIndex != -1)
            {
                ev.cfg = currentChapter.dialogs.dialogs[dialogIndex];
            }
            else
            {
                Debug.LogWarningFormat("Dialog not found for dialog {0}", ev.dialogId);
            }
        }

        /// <summary>
        /// Picks the goal text in priority order. A non-empty goal on the level wins. Otherwise the
        /// level type's description is used: its score goal plus the chapter config's first-star
        /// score when the config overrides that score and the type has a score goal, else the
        /// type's plain goal. If the level index is out of range, ev is left unchanged. First
        /// throws if no description matches the level's type.
        /// </summary>
        private void OnSyncLevelGoal(SyncLevelGoal ev)
        {
            var level = GetLevel(ev.levelId);
            if (level != null)
            {
                if (string.IsNullOrEmpty(level.levelGoal))
                {
                    var lvlConfig = currentChapter.GetLevelConfigOrNull(ev.levelId);
                    var levelTypeDesc = GameplaySettings.Instance.LevelTypesDesc.First(x => level.type == x.type);
                    if (lvlConfig != null && lvlConfig.overrideScoreForFirstStar &&
                        !string.IsNullOrEmpty(levelTypeDesc.levelScoreGoal))
                    {
                        ev.levelGoal = levelTypeDesc.levelScoreGoal;
                        ev.scoreForFirstStar = lvlConfig.scoreForFirstStar;
                    }
                    else
                    {
                        ev.levelGoal = levelTypeDesc.levelGoal;
                    }
                }
                else
                {
                    ev.levelGoal = level.levelGoal;
                }
            }
        }

        private void OnSyncLevelIndexInCase(SyncLevelIndexInCase ev)
        {
            // Numbers levels across the whole case, assuming every chapter holds
            // levelsCountInChapter levels. With N per chapter, chapter 2, level 3 gives 2N + 3.
            ev.levelIndexInCase = currentChapter.chapterIndex * GameplaySettings.levelsCountInChapter + ev.levelId.Index;
        }

        private void OnSwitchToGameMode(EvSwitchToGameMode ev)
        {
            ExitLocationMode();
            EnterGameMode();
        }

        private void OnSyncGameControllerInitialized(SyncGameControllerInitialized ev)
        {
            // Any state but None counts as initialized. Because ExitGameMode and ExitLocationMode
            // set None, this also reports false between an exit and the next enter.
            ev.initialized = gameState != State.None;
        }

        /// <summary>
        /// The end story point is queued for the chapter being left (level 0), ahead of the fader
        /// and the scene load. The target case and chapter only choose the scene through
        /// SceneLoader.SelectSceneForLoading.
        /// </summary>
        private void LoadChapter(CaseId caseId, byte chapterId)
        {
            ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, 0, StoryPointType.ChapterEnd);

            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true, false));
            executor.AddCommand(
                new CmdInvokeUnityAction<global::Assets.Scripts.SceneLoading.SceneName>(SceneLoader.StartLoadScene,
                    SceneLoader.SelectSceneForLoading(caseId, chapterId)));
        }

        private ElementId CurrentLevelId
        {
            get
            {
                // Built fresh on each read, so it always reflects the latest currentLevelIndex.
                return new ElementId(
                    currentChapter.caseIndex, currentChapter.chapterIndex, currentLevelIndex, StoryPointType.None);
            }
        }

        /// <summary>
        /// Queues level setup and activation. The last-played level is written to PlayerPrefs at
        /// once, not through the executor, so it is saved even if the queued steps never run.
        /// </summary>
        private void EnterGameMode()
        {
            gameState = State.Game;

            SetLastPlayedLevel(currentChapter.caseIndex, currentChapter.chapterIndex, currentLevelIndex);

            executor.AddCommand(new CmdLogMessage("EnterGameMode"));

            var parallelCmd = new CmdParallel();

            // The wait for EvFieldActivationStarted and the EvSetupLevel broadcast share one
            // CmdParallel, so the wait is already in place while setup is broadcast. The same
            // pattern pairs EvActivateLevel with EvLevelStarted below.
            parallelCmd.AddCommand(new CmdWaitEvent<EvFieldActivationStarted>());

            parallelCmd.AddCommand(new CmdBroadcastEvent<EvSetupLevel>(new EvSetupLevel(
                currentLevelIndex,
                currentChapter)));

            executor.AddCommand(parallelCmd);

            // The fader is lifted after setup and before story point D, so that story point plays
            // over the prepared field but before the level is activated.
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, false, false));

            ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, currentLevelIndex, StoryPointType.D);

            parallelCmd = new CmdParallel();

            parallelCmd.AddCommand(new CmdWaitEvent<EvLevelStarted>());
            parallelCmd.AddCommand(new CmdBroadcastEvent<EvActivateLevel>());

            executor.AddCommand(parallelCmd);
            executor.AddCommand(new CmdLogMessage("LevelStarted"));
        }

        /// <summary>
        /// Input is locked and open windows must close before the level is deactivated. The
        /// EvLevelDeactivated wait ends the teardown, so commands added after this method follow a
        /// finished deactivation.
        /// </summary>
        private void ExitGameMode()
        {
            gameState = State.None;

            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, true)));

            executor.AddCommand(new CmdWaitAllWindowsClosed());

            var parallelCmd = new CmdParallel();

            parallelCmd.AddCommand(new CmdWaitEvent<EvLevelDeactivated>());
            parallelCmd.AddCommand(new CmdBroadcastEvent<EvDeactivateLevel>());

            executor.AddCommand(parallelCmd);

            executor.AddCommand(new CmdLogMessage("ExitGameMode"));
        }

        /// <summary>
        /// Shows the location, its HUD and its pins, then unlocks input. startUpEnter adds an
        /// instant camera move and the chapter-begin story point. levelWasSuccesfullyCompleted adds
        /// story point C for currentLevelIndex and the pin-unlocking steps after
        /// EvLocationActivated. Both flags are false when the player returns without a win.
        /// </summary>
        private void EnterLocationMode(bool startUpEnter, bool levelWasSuccesfullyCompleted)
        {
            gameState = State.Location;

            executor.AddCommand(new CmdLogMessage("EnterLocationMode"));

            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocation>(new EvToggleLocation(true)));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(true)));
            executor.AddCommand(new CmdBroadcastEvent<EvEnableLocationObjects>());

            if (startUpEnter)
            {
                // Focuses on the first level with no stars, or on the last played level; see
                // GetLevelIndexForStartupFocusing.
                var markerDesc = new CameraMarkerDesc(
                    CameraMotion.FindMarkerForPin(GetLevelIndexForStartupFocusing()), 0);
                executor.AddCommand(new CmdMoveCameraToMarkerFast(markerDesc));

                ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, 0, StoryPointType.ChapterBegin);
            }

            // The stats are fetched synchronously and used only for the log line.
            var stateOfLevel = EventManager.SyncBroadcast(new SyncLevelStats(CurrentLevelId)).levelStats;
            LogUtils.LogInfo("Stars earned " + stateOfLevel.stars);

            if (levelWasSuccesfullyCompleted)
            {
                ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, currentLevelIndex, StoryPointType.C);
            }

            executor.AddCommand(new CmdBroadcastEvent<EvTogglePins>(new EvTogglePins(true)));
            executor.AddCommand(new CmdBroadcastEvent<EvPlaySound>(new EvPlaySound(Sound.EnterLocation)));
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, false, false));

            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDScroll, true)));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDBottom, true)));

            var subCmd = new CmdSequence();
            subCmd.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDTop, true)));
            subCmd.AddCommand(new CmdWaitEvent<EvTopLocationHUDEnabled>());

            // The top HUD is shown, and its EvTopLocationHUDEnabled awaited, only under
            // ConditionUIInvisible for that group, so a top HUD already on screen adds no wait.
            executor.AddCommand(new CmdIF(
                new ConditionUIInvisible(UIVisibilityGroup.LocationHUDTop),
                subCmd));

            executor.AddCommand(new CmdShowUnlockedFeatures());

            executor.AddCommand(new CmdBroadcastEvent<EvLocationActivated>());
            executor.AddCommand(new CmdBroadcastEvent<EvSwitchMusicTheme>(new EvSwitchMusicTheme(MusicTheme.Location, false)));

            if (levelWasSuccesfullyCompleted)
            {
                PlayPinUnlockingChoreograpy(currentLevelIndex);
            }

            // Added after the pin steps, which lock and unlock input themselves, so at the end of
            // location entry input is always unlocked.
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, false)));

            subCmd = new CmdSequence();
            subCmd.AddCommand(new CmdPause(1000));
            subCmd.AddCommand(new CmdBroadcastEvent<EvToggleSelectCase>());
            // The case selection is only broadcast, after CmdPause(1000), while
            // GameFlag.ShowNextCaseInSelectCaseWindow is set.
            executor.AddCommand(new CmdIF(new ConditionGameFlagIsSet(GameFlag.ShowNextCaseInSelectCaseWindow), subCmd));

        }

        /// <summary>
        /// Reverse of location entry: lock input, wait for windows, hide the three HUD groups and
        /// the scroll, then story point A, then the fader and hiding the location. The fader comes
        /// after A, because ShowStoryPoint lowers the fader for A during its camera move.
        /// </summary>
        private void ExitLocationMode()
        {
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, true)));

            executor.AddCommand(new CmdWaitAllWindowsClosed());

            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDScroll, false)));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDBottom, false)));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.LocationHUDTop, false)));

            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(false)));

            ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, currentLevelIndex, StoryPointType.A);
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true, false));

            executor.AddCommand(new CmdBroadcastEvent<EvToggleLocation>(new EvToggleLocation(false)));
            // None is set at call time. OnSwitchToGameMode then calls EnterGameMode at once, which
            // sets Game.
            gameState = State.None;
        }

        /// <summary>
        /// index is the level just won. It refreshes that pin, moves the camera to the next pin and
        /// refreshes it, and refreshes the one after that. If a next level exists, it pauses,
        /// unlocks input and opens its pre-level window. Example: with 10 levels and index 8, pins
        /// 8 and 9 are refreshed, 10 is skipped because 10 &lt; 10 fails, and the window opens for
        /// level 9. With index 9, only pin 9 is refreshed and input is unlocked.
        /// </summary>
        private void PlayPinUnlockingChoreograpy(int index)
        {
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, true)));
            executor.AddCommand(new CmdBroadcastEvent<EvUpdatePin>(new EvUpdatePin(index)));

            if (index + 1 < currentChapter.levels.levels.Length)
            {
                executor.AddCommand(new CmdMoveCameraToPin(index + 1));

                executor.AddCommand(new CmdBroadcastEvent<EvUpdatePin>(new EvUpdatePin(index + 1)));
            }

            if (index + 2 < currentChapter.levels.levels.Length)
            {
                executor.AddCommand(new CmdBroadcastEvent<EvUpdatePin>(new EvUpdatePin(index + 2)));
            }

            if (index + 1 < currentChapter.levels.levels.Length)
            {
                executor.AddCommand(new CmdPause(GameplaySettings.Instance.preLevelDialogAutoOpenPause));
                executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, false)));
                // The (byte) cast matches the byte level field of ElementId.
                executor.AddCommand(new CmdShowWindow<UI.Windows.PreLevelWindow.PreLevelWindow, ElementId>(
                    WindowID.PreLevel,
                    new ElementId(currentChapter.caseIndex, currentChapter.chapterIndex, (byte)(index + 1),
                        StoryPointType.None)));
            }
            else
            {
                executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, false)));
            }
        }

        private void OnRestartLevel(EvRestartLevel ev)
        {
            RestartLevel();
        }

        /// <summary>
        /// Features are deactivated first, then the game-field background group is shown.
        /// </summary>
        private void RemoveLevelFeature()
        {
            executor.AddCommand(new CmdBroadcastEvent<EvDeactivateLevelFeatures>());
            executor.AddCommand(new CmdBroadcastEvent<EvToggleUI>(
                new EvToggleUI(UIVisibilityGroup.GameFieldBackground, true, true)));
        }

        private void OnSwitchToLocationSilently(EvSwitchToLocationSilently ev)
        {
            SwitchToLocationSilently();
        }

        /// <summary>
        /// The game HUD is hidden in both outcomes. A failure removes the level features and shows
        /// the failed window, and it neither exits game mode nor enters location mode here. A win
        /// orders feature removal around story point B, shows the results window and possibly the
        /// mystery box, then queues ExitGameMode followed by EnterLocationMode(false, true).
        /// </summary>
        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.GameHUD, false, false));
            if (ev.failed)
            {
                RemoveLevelFeature();
            }
            else
            {
                var levelConfig = GetLevel(ev.id.Index);
                if (levelConfig!=null)
                {
                    // keepFeatureBeforeStoryPoint decides whether the level's features stay
                    // visible while story point B plays. They are removed before B when it is
                    // false and after B when it is true.
                    if (!levelConfig.keepFeatureBeforeStoryPoint)
                    {
                        RemoveLevelFeature();
                    }
                    ShowStoryPoint(currentChapter.caseIndex, currentChapter.chapterIndex, ev.id.Index,
                        StoryPointType.B);

                    if (levelConfig.keepFeatureBeforeStoryPoint)
                    {
                        RemoveLevelFeature();
                    }
                }
                else
                {
                    // Without a level config, no story point B is queued and the features are not
                    // removed on this path.
                    Debug.LogWarningFormat("Level config to found {0}", ev.id);
                }   
            }

            if (ev.failed)
            {
                // The failed window is shown alongside a sequence that waits for
                // EvTopLocationHUDEnabled and then applies the delayed consumable changes.
                var parallelCmd = new CmdParallel();
                parallelCmd.AddCommand(new CmdShowWindow<UI.Windows.LevelFailed.LevelFailedWindow, ElementId>(WindowID.LevelFailed,ev.id));
                var sequence = new CmdSequence();
                sequence.AddCommand(new CmdWaitEvent<EvTopLocationHUDEnabled>());
                sequence.AddCommand(new CmdBroadcastEvent<EvApplyDelayedConsumableChanges>());
                parallelCmd.AddCommand(sequence);
                executor.AddCommand(parallelCmd);
            }
            else
            {
                executor.AddCommand(new CmdShowWindow<UI.Windows.LevelResults.LevelResultsWindow, EvLevelCompleted>(WindowID.LevelResults,ev));
                // The mystery box is offered only at or above GameplaySettings' star threshold,
                // and only if this level's box was not received before, as answered synchronously
                // by SyncMysteryBoxReceived.
                if (ev.stats.stars >= GameplaySettings.Instance.starsForMysteryBox && !EventManager
                        .SyncBroadcast(new SyncMysteryBoxReceived(ev.id))
                        .mysteryBoxReceived)
                {
                    executor.AddCommand(new CmdShowWindow<MysteryBoxController, MysteryBoxControllerInfo>(
                        WindowID.MysteryBox,
                        new MysteryBoxControllerInfo(ev.id, currentChapter)));
                }

                ExitGameMode();
                EnterLocationMode(false,true);
            }
        }

        /// <summary>
        /// Same teardown as a win, but without story point C or pin unlocking.
        /// </summary>
        private void SwitchToLocationSilently()
        {
            ExitGameMode();
            EnterLocationMode(false, false);
        }

        /// <summary>
        /// Tears the level down and sets it up again for the same currentLevelIndex.
        /// </summary>
        private void RestartLevel()
        {
            ExitGameMode();
            EnterGameMode();
        }

        /// <summary>
        /// Queues one story point if the storyline state has not passed it (the ElementId
        /// comparison), or if the repeat cheat is on. The point must also exist in the chapter's
        /// story list and must not have been shown already. chapterId and levelIndex are cast to
        /// byte when the id is built.
        /// </summary>
        private void ShowStoryPoint(CaseId caseId, int chapterId, int levelIndex,
            StoryPointType pointType)
        {
            var storyPoint = new ElementId(caseId, (byte)chapterId, (byte)levelIndex, pointType);

            var repeatPoints = EventManager
                .SyncBroadcast(new SyncCheatState(CheatId.CheatRepeatStoryPoints))
                .active;

            var state = EventManager
                .SyncBroadcast(new SyncStoryLineState(caseId, (byte)chapterId)).state;

            LogUtils.LogTraceGreen("Story point " + storyPoint);
            LogUtils.LogTraceGreen("Actual state " + state);
            LogUtils.LogTraceGreen("Repeat story points " + repeatPoints);

            if (state.storyPoint <= storyPoint || repeatPoints)
            {
                int storyPointIndex
                    = Array.FindIndex(currentChapter.story.storyPoints,
                        (StoryPoint x) => x.id == storyPoint);

                if (storyPointIndex != -1 && !StoryPointWasShown(storyPoint))
                {
                    // Pins and scroll are turned off and windows must close before the HUD groups
                    // hide. The scroll is turned back on at the end, but pins are not;
                    // EnterLocationMode enables pins later.
                    executor.AddCommand(new CmdBroadcastEvent<EvTogglePins>(new EvTogglePins(false)));
                    executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(false)));

                    executor.AddCommand(new CmdWaitAllWindowsClosed());

                    var parallelCmd = new CmdParallel();

                    parallelCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.LocationHUDScroll, false));
                    parallelCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.LocationHUDBottom, false));
                    parallelCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.LocationHUDTop, false));
                    parallelCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.GameHUD, false));

                    executor.AddCommand(parallelCmd);

                    var point = currentChapter.story.storyPoints[storyPointIndex];
                    var marker = point.InitialCameraPosition;

                    if (marker.MarkerId != CameraMarkerID.None)
                    {
                        // Story point A comes from ExitLocationMode: the camera glides for 2.0
                        // while the fader lifts alongside it. Every other type snaps the camera
                        // instantly.
                        if (storyPoint.StoryPoint == StoryPointType.A) 
                        {
                            var moveCameraCmd = new CmdParallel();
                            moveCameraCmd.AddCommand(new CmdMoveCameraToMarker(marker, 2.0f));
                            moveCameraCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, false, false));
                            executor.AddCommand(moveCameraCmd);
                        }
                        else
                        {
                            executor.AddCommand(new CmdMoveCameraToMarkerFast(marker));
                        }
                    }

                    // The fader is lifted together with showing the point, so the point is visible
                    // even when no camera marker is set.
                    var showPointCmd = new CmdParallel();
                    showPointCmd.AddCommand(new CmdShowStoryPoint(storyPoint, point));

                    showPointCmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, false, false));
                    executor.AddCommand(showPointCmd);
                    executor.AddCommand(new CmdBroadcastEvent<EvToggleLocationScroll>(new EvToggleLocationScroll(true)));
                }
            }
        }

        private static bool StoryPointWasShown(ElementId id)
        {
            // With the repeat cheat active, this returns false for every point, so shown points
            // can play again.
            return EventManager.SyncBroadcast(new SyncStoryPointShown(id)).shown &&
                EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatRepeatStoryPoints)).active == false;
        }

        private Level GetLevel(int index)
        {
            // Only the upper bound is checked; an index at or past Length gives null.
            if (currentChapter.levels.levels.Length > index)
                return currentChapter.levels.levels[index];
            return null;
        }

        private int GetLevelIndexForStartupFocusing()
        {
            // Returns the first level with zero stars. If every level has stars, it returns the
            // last played level from PlayerPrefs. Example: stars [3, 2, 0, 0] gives 2, and stars
            // [3, 3, 3, 3] gives the stored value, or 0 if none is stored.
            var chapterStats = EventManager.SyncBroadcast(new SyncChapterStats(currentChapter.caseIndex, currentChapter.chapterIndex)).stats;

            int levelIndex = -1;
            for (byte i = 0; i < currentChapter.levels.levels.Length; i++)
            {
                if (chapterStats.GetLevelStats(i).stars == 0)
                {
                    levelIndex = i;
                    break;
                }
            }

            return levelIndex != -1 ? levelIndex : GetLastPlayedLevel(currentChapter.caseIndex, currentChapter.chapterIndex);
        }

        private static string CreateChapterStringId(CaseId caseId, byte chapterId)
        {
            // The PlayerPrefs key is the case's string form, a space, then the chapter number, so
            // each chapter stores its own last level.
            return caseId + " " + chapterId;
        }

        private static int GetLastPlayedLevel(CaseId caseId, byte chapterId)
        {
            // Returns 0 when no value has been stored for this chapter.
            return PlayerPrefs.GetInt(CreateChapterStringId(caseId, chapterId), 0);
        }

        private static void SetLastPlayedLevel(CaseId caseId, byte chapterId, int levelIndex)
        {
            // PlayerPrefs.SetInt only updates the stored preferences; this method does not call
            // PlayerPrefs.Save.
            PlayerPrefs.SetInt(CreateChapterStringId(caseId, chapterId), levelIndex);
        }
    }
}
