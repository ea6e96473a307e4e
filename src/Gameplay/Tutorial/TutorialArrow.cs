/*
 * Places an animated arrow on an edge of a tutorial rect chosen by direction and rotates it about
 * the Z axis. The Active animator flag shows or hides it.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
  [RequireComponent(typeof(Animator))]
  public class TutorialArrow : MonoBehaviour
  {
    private Animator animator;

    public TutorialArrow()
    {
    }

    private void Awake()
    {
      animator = GetComponent<Animator>();
    }

    public void ShowArrow(Utils.Direction dir, Transform rectTransform, Rect rect)
    {
      float angle = 0.0f;
      // For example, Left sits on the rect's right edge (xMax) turned 90 degrees, and Up sits on
      // the bottom edge (yMin) unrotated; z is always 0.
      switch (dir)
      {
        case Utils.Direction.Left:
          transform.position = new Vector3(rect.xMax, rect.center.y);
          angle = 90f;
          break;
        case Utils.Direction.Rigth:
          transform.position = new Vector3(rect.xMin, rect.center.y);
          angle = -90f;
          break;
        case Utils.Direction.Up:
          transform.position = new Vector3(rect.center.x, rect.yMin);
          break;
        case Utils.Direction.Down:
          transform.position = new Vector3(rect.center.x, rect.yMax);
          angle = 180f;
          break;
        default:
          Debug.LogWarningFormat("Unknown tutorial arrow dir {0}", dir);
          break;
      }
      // An unknown direction logs a warning, keeps the previous position and uses angle 0.
      transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
      animator.SetBool("Active", true);
    }

    public void HideArrow()
    {
      animator.SetBool("Active", false);
    }
  }
}
