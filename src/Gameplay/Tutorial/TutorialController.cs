/*
 * Drives the tutorial as a queue of step commands. When started, it reads the starting step from
 * saved progress or from an editor override, queues one CmdShowTutorialStep per remaining step in
 * array order, and finally queues a command hiding the view. It also answers completion queries by
 * comparing the saved step index with the step count. The view comes from the TutorialViewWrapper
 * in Start, and the executor is disposed along with the component.
 */
using System.Text;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Tutorial
{
  [RequireComponent(typeof(TutorialViewWrapper))]
  public class TutorialController : InitializedByEvent<EvStartTutorial>
  {
    public bool overrideStartStep;
    public int editorStartStepIndex;
    [Header("Steps will be run in linear order! Order is important!")]
    public TutorialStepDesc[] steps;

    private TutorialView view;
    private readonly Executor executor = new Executor(nameof(TutorialController));

    public TutorialController()
    {
    }

    private void PrintTutorialConfig()
    {
      // Diagnostic dump of the step table. A step without a CurrentLevel condition reuses the last
      // level seen, so if only step 0 names a level, steps 1 and 2 print it too. Tracking ids are
      // zero-padded, so step 7 gives tutorialStep_007.
      var sb = new StringBuilder();
      sb.AppendLine("Index; Level Id; textId; Event tracking id; translation");
      ElementId tutorialLevel = new ElementId();
      for (int i = 0; i < steps.Length; i++)
      {
        if (steps[i].activationConditions.Length > 0)
        {
          foreach (var c in steps[i].activationConditions)
          {
            if (c.type == ConditionType.CurrentLevel)
            {
              tutorialLevel = c.id;
            }
          }
        }
        sb.AppendLine($"{i}; {tutorialLevel.ToLevelIdString(false)}; {steps[i].textId}; tutorialStep_{i:D3}; {ApplangaSDK.Unity.Applanga.GetString(steps[i].textId, "No translation")}");
      }

      Debug.LogError(sb.ToString());
    }

    protected override void BecomeActive()
    {
      EventManager.Subscribe<SyncTutorialCompleted>(OnSyncTutorialCompleted);
    }

    private void Start()
    {
      view = GetComponent<TutorialViewWrapper>().view;
    }

    protected override void BecomeInactive()
    {
      EventManager.Unsubscribe<SyncTutorialCompleted>(OnSyncTutorialCompleted);
    }

    private void OnDestroy()
    {
      executor.Dispose();
    }

    protected override void UpdateState()
    {
      var startStep = overrideStartStep && Application.isEditor
        ? editorStartStepIndex
        : EventManager.SyncBroadcast(new SyncTutorialStep()).stepIndex;
      // A start index at or past the end queues no steps, only the final hide.
      for (var i = startStep; i < steps.Length; i++)
      {
        var step = steps[i];
        executor.AddCommand(new CmdShowTutorialStep(step, i, view));
      }

      executor.AddCommand(new CmdInvokeUnityAction(view.Hide));
    }

    private void OnSyncTutorialCompleted(SyncTutorialCompleted ev)
    {
      // With 12 steps, a saved index of 12 or more reports completed.
      ev.tutorialCompleted = EventManager.SyncBroadcast(new SyncTutorialStep()).stepIndex >= steps.Length;
    }
  }
}
