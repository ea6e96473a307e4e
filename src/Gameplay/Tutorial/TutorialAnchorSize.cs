/*
 * Child marker whose required BoxCollider2D, cached in Awake, gives a TutorialAnchor a custom
 * bounding box and transform.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
  [RequireComponent(typeof(BoxCollider2D))]
  public class TutorialAnchorSize : MonoBehaviour
  {
    [HideInInspector]
    public BoxCollider2D box2d;

    public TutorialAnchorSize()
    {
    }

    public void Awake()
    {
      box2d = GetComponent<BoxCollider2D>();
    }
  }
}
