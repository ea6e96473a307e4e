/*
 * Request object passed through a sync broadcast; the TutorialAnchor whose id matches fills in its
 * state, and if none matches the fields keep their defaults.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public class SyncTutorialAnchor
  {
    public readonly TutorialAnchorId id;
    public bool triggered;
    public RectTransform rectTransformOrNull;
    public Transform transform;
    public BoxCollider2D boxCollider2dOrNull;
    public BoxCollider boxColliderOrNull;
    public GameObject touchTargerOrNull;
    public GameObject glowEffectOrNull;
    public Vector3 expandBoundingArea;
    public Vector3 boundingAreaOffset;

    public SyncTutorialAnchor(TutorialAnchorId id)
    {
      this.id = id;
    }
  }
}
