/*
 * Picks which of a location's scroll bounds is active from a list of unlock conditions and serves
 * those bounds, plus camera curves, to synchronous requests. Conditions are built from descriptors
 * and call back into ValidateState when they change. The cheat state also triggers a re-check.
 * Each change activates exactly one bound object and broadcasts the new bounds.
 */
using System.Collections.Generic;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
  /// <summary>
  /// Request object that a responder fills in, here OnGetLocationScrollSettings.
  /// </summary>
  public class SyncLocationScrollSettings
  {
    public Bounds bounds;
    [CanBeNull]
    public BoxCollider2D cameraBounds;
    public AnimationCurve cameraPositionY;
    public AnimationCurve cameraSize;
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvLocationScrollSettingsChanged
  {
    public readonly Bounds bounds;

    public EvLocationScrollSettingsChanged(Bounds bounds)
    {
      this.bounds = bounds;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public class Location : InitializedByEvent<EvInitLocation>
  {
    public BoxCollider2D defaultBound;
    public BoxCollider2D[] bounds;
    public BoxCollider2D cameraBounds;
    public AnimationCurve cameraPositionY;
    public AnimationCurve cameraSize;
    /// <summary>
    /// Each descriptor's condition index selects the bound at the same index in bounds.
    /// </summary>
    public ConditionDesc[] conditionsDesc = {};

    private BoxCollider2D currentBound;
    private readonly List<ConditionBase> conditions = new List<ConditionBase>();

    protected override void BecomeActive()
    {
      ValidateState();

      EventManager.Subscribe<EvCheatsChanged>(OnCheatsChanged);
      EventManager.Subscribe<SyncLocationScrollSettings>(OnGetLocationScrollSettings);
    }

    protected override void BecomeInactive()
    {
      EventManager.Unsubscribe<EvCheatsChanged>(OnCheatsChanged);
      EventManager.Unsubscribe<SyncLocationScrollSettings>(OnGetLocationScrollSettings);
    }

    protected override void UpdateState()
    {
      // Creates one condition per descriptor and registers ValidateState as its callback, so a
      // condition change re-picks the bound.
      foreach (var desc in conditionsDesc)
        conditions.Add(ConditionController.CreateCondition(desc));

      foreach (var condition in conditions)
        condition.Init(ValidateState);
    }

    private void OnGetLocationScrollSettings(SyncLocationScrollSettings ev)
    {
      // The Unity object check also falls back to defaultBound when currentBound is unset or
      // destroyed.
      ev.bounds = currentBound
        ? currentBound.bounds
        : defaultBound.bounds;

      ev.cameraPositionY = cameraPositionY;
      ev.cameraSize = cameraSize;
      ev.cameraBounds = cameraBounds;
    }

    private void OnDestroy()
    {
      foreach (var condition in conditions)
        condition.Dispose();
    }

    private void ValidateState()
    {
      var currentState = -1;

      if (EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatUnlockDoor)).active)
      {
        // The unlock-door cheat selects the last condition's bound; with no conditions this stays
        // -1 and the default bound is used.
        currentState = conditions.Count - 1;
      }
      else
      {
        // Searches from the end, so the highest-index completed condition wins: with [done, not
        // done, done] the state is 2.
        for (var i = conditions.Count - 1; i >= 0; i--)
          if (conditions[i].Completed)
          {
            currentState = i;
            break;
          }
      }

      // Exactly one bound object stays active: the default bound when nothing is completed,
      // otherwise bounds[currentState].
      defaultBound.gameObject.SetActive(currentState == -1);

      for (var i = 0; i < bounds.Length; i++) bounds[i].gameObject.SetActive(i == currentState);

      currentBound = currentState != -1
        ? bounds[currentState]
        : defaultBound;

      EventManager.Broadcast(new EvLocationScrollSettingsChanged(currentBound.bounds));
    }

    private void OnCheatsChanged(EvCheatsChanged ev)
    {
      ValidateState();
    }
  }
}
