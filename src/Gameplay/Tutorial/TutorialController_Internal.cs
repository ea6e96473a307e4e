/*
 * Defines the serialized tutorial step data and the command that plays one step. Each command
 * evaluates an optional skip expression once. If that expression is not already satisfied, it
 * waits on the activation expression and shows the view with the step description when activation
 * holds. It then waits on the deactivation expression and marks itself complete, notifying the
 * executor. Subclass hooks report startup, activation and deactivation, and CmdShowTutorialStep
 * uses them for logging, back-button locking and saving progress on key steps.
 */
using System;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public struct EvTutorialStepActivated
  {
    public readonly int stepIndex;

    public EvTutorialStepActivated(int stepIndex)
    {
      this.stepIndex = stepIndex;
    }
  }

  [System.Serializable]
  public class TutorialAnchorDesc
  {
    public TutorialAnchorId anchor;
    public Direction arrowDir;
    public bool showGlow;
    public TutorialMaskType maskType;
  }

  [System.Serializable]
  public class TutorialStepDesc
  {
    public int delayOnStartInMS;
    public bool overrideCamera;
    public CameraMarkerDesc initialCameraPosition;
    public HeroAnimationAlign align;
    public string textId;

    public ConditionDesc[] skipConditions;
    public string skipExpression;
    
    public ConditionDesc[] activationConditions;
    public string activationExpression = "A";
    
    public ConditionDesc[] deactivationConditions;
    public string deactivationExpression = "A";
    public HeroEmotion emotion;
    
    public TutorialAnchorDesc[] anchors;
    [Header("Don't hide ui from previous step (wait current step condition activations)")]
    public bool dontHideUIAfterPreviousStep;
    public bool showFader;
    [Header("Keep player's input blocked after this step")]
    public bool blockInputOnExit;
    [Header("Save progress to user profile")]
    public bool isKeyStep;
  }

  public abstract class CmdShowTutorialStepBase : ICommand
  {
    protected readonly TutorialStepDesc desc;
    private Executor executor;
    protected readonly TutorialView view;
    /// <summary>
    /// At most one of the two condition fields is live at a time: activation until the step shows,
    /// deactivation afterwards.
    /// </summary>
    private ConditionBase activationConditionOrNull;
    private ConditionBase deactivationConditionOrNull;

    protected CmdShowTutorialStepBase(TutorialStepDesc desc, TutorialView view)
    {
      this.desc = desc;
      this.view = view;
    }

    protected abstract void OnStepStartup();
    protected abstract void OnStepActivated();
    protected abstract void OnStepDectivated();

    public void Dispose() { DisposeConditions();  }

    public void Execute(Executor executor)
    {
      this.executor = executor;

      // The skip expression is checked once and disposed right away; it is not watched for later
      // changes.
      var skipCondition = !string.IsNullOrEmpty(desc.skipExpression)
        ? ConditionController.CreateExpression(desc.skipExpression, desc.skipConditions, null)
        : null;
      if (skipCondition != null && skipCondition.Completed)
        MarkComplete();
      else
      {
        // TryShow is the change callback, so the step re-evaluates whenever its activation
        // conditions change.
        activationConditionOrNull = ConditionController.CreateExpression(desc.activationExpression,
          desc.activationConditions, TryShow);

        OnStepStartup();
        TryShow();
      }

      if (skipCondition != null)
        skipCondition.Dispose();
    }

    public bool Completed { get; private set; }

    /// <summary>
    /// While activation is unmet, the view is hidden; with dontHideUIAfterPreviousStep set,
    /// HideButStayUI is used instead.
    /// </summary>
    private void TryShow()
    {
      // A null activation expression counts as satisfied.
      if (activationConditionOrNull == null || activationConditionOrNull.Completed)
      {
        // Disposing first stops further activation callbacks from re-showing the step and drops
        // any earlier deactivation condition.
        DisposeConditions();
        
        deactivationConditionOrNull = ConditionController.CreateExpression(desc.deactivationExpression,
          desc.deactivationConditions, OnDeactivationConditionChanged);

        view.Show(desc);
        OnStepActivated();
      }
      else if (desc.dontHideUIAfterPreviousStep)
        view.HideButStayUI();
      else view.Hide();
    }

    private void OnDeactivationConditionChanged()
    {
      // Conditions are disposed before the hooks run, so no further callbacks arrive.
      if (deactivationConditionOrNull == null || deactivationConditionOrNull.Completed)
      {
        DisposeConditions();
        OnStepDectivated();
        MarkComplete();
      }
    }

    private void DisposeConditions()
    {
      if (activationConditionOrNull != null)
      {
        activationConditionOrNull.Dispose();
        activationConditionOrNull = null;
      }
      if (deactivationConditionOrNull != null)
      {
        deactivationConditionOrNull.Dispose();
        deactivationConditionOrNull = null;
      }
    }

    /// <summary>
    /// Also reached directly from Execute when the skip expression is already satisfied, in which
    /// case no activation or deactivation hooks run.
    /// </summary>
    private void MarkComplete()
    {
      Completed = true;
      // Asks the executor to recheck completion, since this can run later from a condition
      // callback.
      if (executor != null)
        executor.ValidateCompletion();
    }
  }

  public class CmdShowTutorialStep : CmdShowTutorialStepBase
  {
    private readonly int stepIndex;

    public CmdShowTutorialStep(TutorialStepDesc desc, int stepIndex, TutorialView view) : base(desc, view)
    {
      this.stepIndex = stepIndex;
    }

    protected override void OnStepStartup()
    {
      LogUtils.LogTracePurple($"Tutorial step {stepIndex} created ");
    }

    protected override void OnStepActivated()
    {
      LogUtils.LogTraceGreen($"Tutorial step {stepIndex} activated ");
      EventManager.Broadcast(new EvTutorialStepActivated(stepIndex));
      // The back button stays locked from activation until the step deactivates.
      EventManager.Broadcast(new EvToggleMode(Mode.ButtonBackLocked, true));
    }

    protected override void OnStepDectivated()
    {
      LogUtils.LogTraceTeal($"Tutorial step {stepIndex} dectivated ");
      // Key steps save progress as the next index, and completion is queried after the promotion
      // is sent. For example, finishing index 9 of 10 steps promotes to 10, which reports
      // completed.
      if (desc.isKeyStep)
      {
        EventManager.Broadcast(new EvPromoteTutorialStep(stepIndex + 1));
        EventManager.Broadcast(new EvTutorialPromoted(stepIndex + 1, EventManager.SyncBroadcast(new SyncTutorialCompleted()).tutorialCompleted));
      }
      EventManager.Broadcast(new EvToggleMode(Mode.ButtonBackLocked, false));
    }
  }
}
