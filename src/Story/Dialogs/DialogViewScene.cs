/*
 * Runs a dialog in the scene as a sequence of steps. Show stores the config and story state,
 * gathers the hero views that answer a SyncHeroViewScene broadcast, and queues commands on a
 * private Executor: InitView, showing the UI group, then Promote. Promote moves to the next step.
 * It broadcasts story progress and the step's trigger and cut-scene events, sets up the camera,
 * updates the name plates, starts the text effect and schedules the hero's pose. Once past the
 * last step, it hides the UI and queues the completion action. Taps and Escape drive State: Appear
 * finishes the text early, and Idle advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utils;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using JetBrains.Annotations;
using UnityEngine;
using Assets.Scripts.Utils.Audio;
using UnityEngine.Events;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(UIVisibilityController))]
    public class DialogViewScene : MonoBehaviour, IDialogView
    {
        /// <summary>
        /// Receives the commands queued by Show, SetupCamera and Promote; it is disposed in
        /// OnDestroy.
        /// </summary>
        private readonly Executor executor = new Executor(nameof(DialogViewScene));

        public UIVisibilityGroup uiGroup;

        [NotNull]
        public DialogTextFadeEffect textEffect;

        public List<HeroModel> uiContent;

        /// <summary>
        /// One slot per distinct hero id in the current config; a slot is left unassigned when no
        /// scene view reports that id.
        /// </summary>
        private HeroViewBase[] heroes;
        private UnityAction actionOnComplete;
        /// <summary>
        /// Only Appear and Idle react in OnDialogTap; Initial and Complete ignore taps.
        /// </summary>
        private State currentState = State.Initial;

        private DialogConfig cfg;
        /// <summary>
        /// Set to -1 by Show so that the first queued Promote lands on step 0.
        /// </summary>
        private int currentStep;
        private StoryLineState state;

        private void OnEnable()
        {
            EventManager.Subscribe<EvButtonUp>(OnButtonUp);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvButtonUp>(OnButtonUp);
        }

        private void OnDestroy()
        {
            executor.Dispose();
        }

        /// <summary>
        /// Escape counts as a dialog tap, so it can finish the text or advance exactly like a
        /// touch.
        /// </summary>
        private void OnButtonUp(EvButtonUp ev)
        {
            if (ev.code == KeyCode.Escape)
            {
                OnDialogTap();
            }
        }

        public void Show(Tuple2<DialogConfig, StoryLineState> desc, UnityAction actionOnComplete = null)
        {
            cfg = desc.Item1;
            state = desc.Item2;

            this.actionOnComplete = actionOnComplete;
            currentStep = -1;
            currentState = State.Initial;

            // Distinct ids, in order of first use: steps by heroes A, B, A give [A, B], so heroes
            // gets two slots.
            var heroIds = cfg.steps.Select(x => x.heroId).Distinct().ToArray();
            GetHeroesFromScene(heroIds);

            // NOTE: About split of state, look at comment of ScheduleAnimation
            // add init state command
            executor.AddCommand(new CmdInvokeUnityAction(InitView));
            executor.AddCommand(new CmdToggleUI(UIGroup(), true));

            // push first state
            executor.AddCommand(new CmdInvokeUnityAction(Promote));
        }

        void GetHeroesFromScene(HeroId[] heroIds)
        {
            Array.Resize(ref heroes, heroIds.Length);
            // Each enabled HeroViewScene adds itself to the event's list in its handler, so a view
            // that is disabled at this moment cannot be matched.
            var syncViews = EventManager.SyncBroadcast(new SyncHeroViewScene ());
            var allViewsInScene = syncViews.heroes;
            for (int i = 0; i < heroIds.Length; i++)
            {
                var index = allViewsInScene.FindIndex(x => x.id == heroIds[i]);
                if (index != -1)
                {
                    heroes[i] = allViewsInScene.ElementAt(index);
                }
                else
                {
                    Debug.LogWarningFormat("Hero view not found {0}", heroIds[i]);
                }
            }
        }

        /// <summary>
        /// Prepares step 0's camera and name plate before the UI appears, with no camera motion; it
        /// indexes steps[0], so the config needs at least one step.
        /// </summary>
        void InitView()
        {
            var stepDesc = cfg.steps[0];

            SetupCamera(0, false);
            var view = FindView(stepDesc.heroId);
            UpdateUIContent(view, stepDesc.align);
        }

        /// <summary>
        /// With blurBack, the step's cameraIndex picks a background. Otherwise, with
        /// overrideCamera, the location scrolls to a marker only when the index differs from the
        /// previous step's: camera indices 1, 1, 2 scroll on steps 0 and 2 only.
        /// </summary>
        void SetupCamera(int stepIndex, bool playmotion)
        {
            var stepDesc = cfg.steps[stepIndex];
            if (cfg.blurBack)
            {
                EventManager.Broadcast(new EvSwitchDialogBackground(stepDesc.cameraIndex));
            }
            else if (cfg.overrideCamera)
            {
                if (stepIndex - 1 < 0 || cfg.steps[stepIndex - 1].cameraIndex != stepDesc.cameraIndex)
                {
                    // An out-of-range index only logs a warning, and the camera stays where it
                    // was.
                    if (0 <= stepDesc.cameraIndex && stepDesc.cameraIndex < cfg.cameraMarkers.Length)
                    {
                        EventManager.Broadcast(new Gameplay.Location.EvSetLocationScrollToMarker(cfg.cameraMarkers[stepDesc.cameraIndex]));
                    }
                    else
                    {
                        Debug.LogWarningFormat("Invalid camera index {0}", stepDesc.cameraIndex);
                    }
                }
            }

            // InitView passes false here, so camera motion is queued only from Promote.
            if (playmotion && stepDesc.cameraMotionEnabled)
            {
                executor.AddCommand(new Gameplay.CameraMotions.CmdPlayCameraMotion(stepDesc.cameraMotionDesc));
            }
        }

        void Promote()
        {
            currentStep++;

            // One past the last step ends the dialog: hiding this UI group and the optional screen
            // fader go into one parallel command, and the completion action is queued after it; a
            // later Promote matches neither branch and does nothing.
            if (currentStep == cfg.steps.Length)
            {
                var cmd = new CmdParallel();
                cmd.AddCommand(new CmdToggleUI(UIGroup(), false, cfg.skipHideAnimation));

                if (cfg.enableFaderOnComplete)
                {
                    cmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true));
                }

                // complete current step
                executor.AddCommand(cmd);

                // dialog complete notification
                executor.AddCommand(new CmdInvokeUnityAction(actionOnComplete));
            }
            else if (currentStep < cfg.steps.Length)
            {
                var step = cfg.steps[currentStep];

                // update story state
                EventManager.Broadcast(new Gameplay.UserProfile.EvPromoteStoryLine(new StoryLineState(state.storyPoint, state.storyObjectIndex, currentStep, false)));

                // trigger new event
                EventManager.Broadcast(new EvStoryEventTrigger(step.triggerEvent));
                EventManager.Broadcast(new Story.CutScenes.EvCutSceneEvent(step.cutSceneEvent));

                SetupCamera(currentStep, true);

                // Stays Appear until the text effect calls OnTextEffectComplete, which sets Idle.
                currentState = State.Appear;

                // search hero
                var view = FindView(step.heroId);
                UpdateUIContent(view, step.align);

                // play text & hero animation
                textEffect.PlayEffect(step.textId, OnTextEffectComplete);

                // NOTE: We split hero animation and dialog states becouse there is not other way to find
                // out teleportation animation BLAH BLAH splitting of game logic
                if (view != null)
                {
                    // The emotion change is always requested with a transition.
                    view.ScheduleAnimation(step.pose, step.switchAnimationInstantly, step.emotion, true);
                }
            }
        }

        public void Dispose()
        {
            CleanUp();
        }

        UIVisibilityGroup UIGroup()
        {
            return uiGroup;
        }

        void CleanUp()
        {
            // Clears the collected views and the text effect.
            Array.Clear(heroes, 0, heroes.Length);
            textEffect.Clear();
        }

        /// <summary>
        /// Every item whose id equals align is activated with the hero's name and all others are
        /// deactivated; if view is null, every item is deactivated.
        /// </summary>
        void UpdateUIContent(HeroViewBase view, HeroAnimationAlign align)
        {
            foreach (var item in uiContent)
            {
                if (item.id == align && view != null)
                {
                    item.OnActivated(view.HeroName);
                }
                else
                {
                    item.OnDeactivated();
                }
            }
        }

        /// <summary>
        /// Linear search that skips empty slots; it logs a warning and returns null when no view
        /// has the id.
        /// </summary>
        HeroViewBase FindView(HeroId id)
        {
            foreach (var item in heroes)
            {
                if (item != null && item.id == id)
                {
                    return item;
                }
            }

            Debug.LogWarningFormat("Hero view not found {0}", id);
            return null;
        }

        public void OnDialogTap()
        {
            switch (currentState)
            {
                case State.Appear:
                    textEffect.CompleteEffect();
                    break;
                case State.Idle:
                    // Set before Promote. A new step overwrites it with Appear, but after the last
                    // step it stays Complete, so further taps are ignored.
                    currentState = State.Complete;
                    Promote();
                    EventManager.Broadcast(new EvPlaySound(Sound.DialoguesButtonNext));
                    break;
            }
        }

        void OnTextEffectComplete()
        {
            currentState = State.Idle;
        }

        /// <summary>
        /// Explicit interface member that exposes this component's own GameObject.
        /// </summary>
        GameObject IDialogView.gameObject => gameObject;

        enum State
        {
            Initial,
            Appear,
            Idle,
            Complete
        }
    }
}
