/*
 * Marks a scene object as a tutorial anchor and answers id-matched sync queries with its trigger
 * state, transform, colliders, touch target and glow. Setup runs either through the base class
 * initialization or directly in Start when the game controller already reports itself initialized.
 * UpdateState caches components before BecomeActive subscribes and broadcasts the triggered
 * change. Deactivation unsubscribes and broadcasts the untriggered change.
 */
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public class TutorialAnchor : InitializedByEvent<EvGameControllerInitialized>
  {
    public TutorialAnchorId id;
    [CanBeNull]
    public GameObject touchTarget;
    [CanBeNull]
    public GameObject glowEffectOrNull;

    private bool triggered;
    private RectTransform rectTransformOrNull;
    private BoxCollider2D box2d;
    public BoxCollider boxColliderOrNull;
    public Vector3 boundingAreaOffset;
    public Vector3 expandBoundingArea;
    private TutorialAnchorSize customAnchor;

    public TutorialAnchor()
    {
    }

    private void Start()
    {
      // Skips if already initialized; otherwise, when the controller already reports itself
      // initialized, runs setup now rather than waiting.
      if (Initialized || !EventManager.SyncBroadcast(new SyncGameControllerInitialized()).initialized)
        return;
      UpdateState();
      BecomeActive();
    }

    protected override void UpdateState()
    {
      rectTransformOrNull = GetComponent<RectTransform>();
      box2d = GetComponent<BoxCollider2D>();
      boxColliderOrNull = GetComponent<BoxCollider>();
      // A TutorialAnchorSize child is only looked up when neither box collider exists, so a custom
      // anchor always comes with both colliders null.
      if (box2d != null || boxColliderOrNull != null)
        return;
      customAnchor = GetComponentInChildren<TutorialAnchorSize>();
    }

    protected override void BecomeActive()
    {
      EventManager.Subscribe<SyncTutorialAnchor>(OnSyncTutorialAnchor);
      UpdateTrigger(true);
    }

    protected override void BecomeInactive()
    {
      EventManager.Unsubscribe<SyncTutorialAnchor>(OnSyncTutorialAnchor);
      UpdateTrigger(false);
    }

    private void OnSyncTutorialAnchor(SyncTutorialAnchor ev)
    {
      if (ev.id != id)
        return;
      ev.triggered = triggered;
      ev.rectTransformOrNull = rectTransformOrNull;
      ev.touchTargerOrNull = touchTarget;
      ev.glowEffectOrNull = glowEffectOrNull;
      ev.expandBoundingArea = expandBoundingArea;
      ev.boundingAreaOffset = boundingAreaOffset;
      // The custom branch leaves boxColliderOrNull unset, so callers see it as null there.
      if (customAnchor != null)
      {
        ev.boxCollider2dOrNull = customAnchor.box2d;
        ev.transform = customAnchor.transform;
      }
      else
      {
        ev.boxCollider2dOrNull = box2d;
        ev.boxColliderOrNull = boxColliderOrNull;
        ev.transform = transform;
      }
    }

    private void UpdateTrigger(bool triggered)
    {
      this.triggered = triggered;
      EventManager.Broadcast(new EvTutorialAnchorChanged(id, triggered));
    }
  }
}
