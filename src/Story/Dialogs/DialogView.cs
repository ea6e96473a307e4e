/*
 * Plays a configured dialog one step at a time. Show instantiates one hero view per distinct
 * speaker and queues the initial layout, the UI show and the first Promote. Each Promote raises
 * the step's story events, sets the camera or background, swaps the speaking hero and starts the
 * text effect. A small state machine then handles taps, including Escape. During Appear a tap
 * finishes the text, the text callback moves to Idle, and a tap in Idle promotes to the next step.
 * Past the last step, the UI is hidden and the caller's callback is queued. Dispose destroys the
 * hero instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AnimationState;
using JetBrains.Annotations;
using Assets.Scripts.Gameplay.CameraMotions;
using UnityEngine;
using Assets.Scripts.Gameplay.Location;
using UnityEngine.Events;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story.CutScenes;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(UIVisibilityController))]
    public class DialogView : MonoBehaviour, IDialogView
    {
        public UIVisibilityGroup uiGroup;

        [NotNull] public GameObject heroSlotLeft;
        [NotNull] public GameObject heroSlotRight;
        [CanBeNull] public GameObject watcherLeft;
        [CanBeNull] public GameObject watcherRight;
        
        [NotNull] public DialogTextFadeEffect textEffect;

        /// <summary>
        /// One model per alignment side. The side matching the current step is activated with the
        /// speaker's name, and the rest are deactivated.
        /// </summary>
        public List<HeroModel> uiContent;
        
        
        /// <summary>
        /// One instance per distinct speaker, in first-appearance order. A slot stays null when no
        /// prefab matches its id.
        /// </summary>
        private HeroViewBase[] heroes;
        private UnityAction actionOnCompleteOrNull;
        private State currentState;
        private DialogConfig cfg;
        /// <summary>
        /// Starts at -1, so the first Promote shows step 0.
        /// </summary>
        private int currentStep;
        private readonly Executor executor = new Executor("DialogView");
        private StoryLineState state;
        private HeroesContainer heroesContainer;

        private void Awake()
        {
            heroesContainer = FindObjectOfType<HeroesContainer>();
        }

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
        /// Escape behaves like a dialog tap.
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
            this.cfg = desc.Item1;
            this.state = desc.Item2;

            this.actionOnCompleteOrNull = actionOnComplete;
            
            currentStep = -1;
            currentState = State.Initial;

            // Distinct keeps first-appearance order; for example, speakers A, B, A give the ids
            // [A, B].
            var heroIds = cfg.steps.Select(x => x.heroId).Distinct().ToArray();
            // Normal dialogs draw from the character prefabs, and every other type draws from the
            // narrative prefabs.
            var heroPrefabs = cfg.type == DialogType.Normal ? heroesContainer.charactersPrefabs : heroesContainer.narrativeHeroesPrefabs;
            GetHeroesFromUI(heroIds, heroPrefabs);
            
            executor.AddCommand(new CmdInvokeUnityAction(InitView));
            executor.AddCommand(new CmdToggleUI(UIGroup(), true, false));
            executor.AddCommand(new CmdInvokeUnityAction(Promote));
        }
        
        private void GetHeroesFromUI(HeroId[] heroIds, HeroViewUI[] heroesPrefabs)
        {
            // Array.Resize also allocates the array on the first Show, when heroes is still null.
            Array.Resize(ref heroes, heroIds.Length);
            
            for (int i = 0; i < heroIds.Length; i++)
            {
                int index = Array.FindIndex(heroesPrefabs, x => x.id == heroIds[i]);
                if (index != -1)
                {
                    heroes[i] = Instantiate(heroesPrefabs[index]);
                    heroes[i].gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogWarningFormat("Hero view not found {0}", heroIds[i]);
                }
            }
        }

        /// <summary>
        /// Lays out step 0's speaker, camera and emotion without camera motion before the UI is
        /// shown. The first Promote then processes step 0 again with motion and text.
        /// </summary>
        private void InitView()
        {
            var stepDesc = cfg.steps[0];

            SetupCamera(0, false);
            
            var view = FindView(stepDesc.heroId);
            
            AttachHeroAnimation(view, stepDesc.align);
            UpdateUIContent(view, stepDesc.align);
            UpdateWatchers(stepDesc);
            
            if (view != null)
            {
                view.UpdateEmotion(stepDesc.emotion, false);
            }
        }

        /// <summary>
        /// blurBack takes precedence over overrideCamera: with blurBack, the step's cameraIndex
        /// selects a captured screenshot. With overrideCamera, the view scrolls only when the index
        /// differs from the previous step's; for example, indices 0, 0, 1 scroll at steps 0 and 2.
        /// </summary>
        private void SetupCamera(int stepIndex, bool playmotion)
        {
            var stepDesc = cfg.steps[stepIndex];
            if (cfg.blurBack)
            {
                EventManager.Broadcast(new EvSwitchDialogBackground(stepDesc.cameraIndex, null));
            }
            else if (cfg.overrideCamera)
            {
                if (stepIndex - 1 < 0 || cfg.steps[stepIndex - 1].cameraIndex != stepDesc.cameraIndex)
                {
                    if (0 <= stepDesc.cameraIndex && stepDesc.cameraIndex < cfg.cameraMarkers.Length)
                    {
                        EventManager.Broadcast(new EvSetLocationScrollToMarker(cfg.cameraMarkers[stepDesc.cameraIndex]));
                    }
                    else
                    {
                        Debug.LogWarningFormat("Invalid camera index {0}", stepDesc.cameraIndex);
                    }
                }
            }

            if (playmotion && stepDesc.cameraMotionEnabled) 
            {
                // The motion goes on this view's own executor, separate from the controller's
                // command chain.
                executor.AddCommand(new CmdPlayCameraMotion(stepDesc.cameraMotionDesc));
            }
        }

        /// <summary>
        /// Each call advances one step. With three steps, the first three calls show steps 0 to 2
        /// and the fourth queues the closing commands. Later calls do nothing, because currentStep
        /// is then past Length.
        /// </summary>
        private void Promote()
        {
            currentStep++;
            
            if (currentStep == cfg.steps.Length)
            {
                // Hides the dialog UI and, when configured, re-enables the screen fader together
                // before the completion callback runs.
                var cmd = new CmdParallel();
                
                cmd.AddCommand(new CmdToggleUI(UIGroup(), false, false));
                if (cfg.enableFaderOnComplete)
                {
                    cmd.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true, false));
                }

                executor.AddCommand(cmd);
                executor.AddCommand(new CmdInvokeUnityAction(actionOnCompleteOrNull));
            }
            else if (currentStep < cfg.steps.Length)
            {
                var stepDesc = cfg.steps[currentStep];
                
                // Reports the step now shown, keeping the story point and object index from the
                // state passed to Show.
                EventManager.Broadcast(new EvPromoteStoryLine(new StoryLineState(state.storyPoint, state.storyObjectIndex, currentStep, false)));
                EventManager.Broadcast(new EvStoryEventTrigger(stepDesc.triggerEvent));
                EventManager.Broadcast(new EvCutSceneEvent(stepDesc.cutSceneEvent));

                SetupCamera(currentStep, true);
                
                currentState = State.Appear;
                var view = FindView(stepDesc.heroId);
                // Stays true for the first step and for consecutive lines by the same speaker.
                // When the speaker changes, the gameplay setting decides, and the previous speaker
                // is hidden.
                bool awaitEmotion = true;
                if (currentStep > 0)
                {
                    var prevStepDesc = cfg.steps[currentStep - 1];
                    if (prevStepDesc.heroId != stepDesc.heroId)
                    {
                        awaitEmotion = GameplaySettings.Instance.alwaysShowCharacterEmotionTransitionInDialogs;
                        
                        var prevView = FindView(prevStepDesc.heroId);
                        if (prevView)
                        {
                            prevView.Hide();
                        }
                    }
                }
                
                AttachHeroAnimation(view, stepDesc.align);
                UpdateUIContent(view, stepDesc.align);
                UpdateWatchers(stepDesc);
                
                // Until the text effect reports completion, the state stays Appear, so a tap only
                // finishes the text rather than advancing.
                textEffect.PlayEffect(stepDesc.textId, OnTextEffectComplete);
                
                if (view != null)
                {
                    view.ScheduleAnimation(stepDesc.pose, stepDesc.switchAnimationInstantly, stepDesc.emotion, awaitEmotion);
                }
            }
        }
        
        public void Dispose()
        {
            CleanUp();
        }

        private UIVisibilityGroup UIGroup()
        {
            return uiGroup;
        }

        /// <summary>
        /// Destroys every hero instance, nulls the slots so FindView cannot return destroyed
        /// objects, and resets the text effect.
        /// </summary>
        private void CleanUp()
        {
            foreach (var hero in heroes)
            {
                if (hero != null)
                {
                    Destroy(hero.gameObject);
                }
            }
            
            Array.Clear(heroes, 0, heroes.Length);
            
            textEffect.Clear();
        }

        /// <summary>
        /// With a null view, every model is deactivated, so no name is shown.
        /// </summary>
        private void UpdateUIContent(HeroViewBase view, HeroAnimationAlign align)
        {
            foreach (var model in uiContent)
            {
                if (model.id == align && view != null)
                {
                    model.OnActivated(view.HeroName);
                }
                else
                {
                    model.OnDeactivated();
                }
            }
        }

        private void AttachHeroAnimation(HeroViewBase view, HeroAnimationAlign align)
        {
            if (view != null)
            {
                view.gameObject.SetActive(true);
                // Passing false keeps the hero's local layout relative to the slot instead of
                // preserving its world position.
                view.transform.SetParent(align == HeroAnimationAlign.Left ? heroSlotLeft.transform : heroSlotRight.transform, false);
            }
        }

        /// <summary>
        /// The watcher is shown on the side opposite the speaker, and only when both watcher
        /// objects are assigned.
        /// </summary>
        private void UpdateWatchers(DialogState stepDesc)
        {
            if (watcherLeft != null && watcherRight != null)
            {
                watcherLeft.SetActive(stepDesc.showWatcher && stepDesc.align == HeroAnimationAlign.Right);
                watcherRight.SetActive(stepDesc.showWatcher && stepDesc.align == HeroAnimationAlign.Left);
            }
        }

        /// <summary>
        /// Returns the first live instance with the id; otherwise it logs a warning and returns
        /// null, which callers check before use.
        /// </summary>
        private HeroViewBase FindView(HeroId id)
        {
            foreach (var hero in heroes)
            {
                if (hero != null && hero.id == id)
                {
                    return hero;
                }
            }
            
            Debug.LogWarningFormat("Hero view not found {0}", id);
            
            return null;
        }

        /// <summary>
        /// In Appear, a tap completes the text, and the text callback then switches to Idle. In
        /// Idle, a tap marks Complete before Promote, which sets Appear again if steps remain. Taps
        /// in Initial or Complete are ignored.
        /// </summary>
        public void OnDialogTap()
        {
            switch (currentState)
            {
                case State.Appear:
                    textEffect.CompleteEffect();
                    break;
                case State.Idle:
                    currentState = State.Complete;
                    Promote();
                    EventManager.Broadcast(new EvPlaySound(Sound.DialoguesButtonNext));
                    break;
            }
        }

        private void OnTextEffectComplete()
        {
            currentState = State.Idle;
        }

        GameObject IDialogView.gameObject { get { return gameObject; } }

        private enum State
        {
            Initial,
            Appear,
            Idle,
            Complete,
        }
    }
}
