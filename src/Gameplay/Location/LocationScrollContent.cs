/*
 * Sizes the scroll content so its width matches the location bounds' aspect ratio at a fixed
 * reference screen height.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
  [RequireComponent(typeof(RectTransform))]
  public class LocationScrollContent : MonoBehaviour
  {
    private RectTransform rect;
    public int targetScreenHeight = 1920;

    private void Awake()
    {
      rect = GetComponent<RectTransform>();
    }

    public void UpdateScroll(Bounds bounds)
    {
      // Zero height is skipped to avoid dividing by it.
      if (bounds.size.y > 0)
      {
        // Bounds 40×10 with height 1920 give 7680; on a 1080-wide screen the size delta becomes
        // 6600, so only the part beyond one screen scrolls.
        var contentWidth = bounds.size.x * targetScreenHeight / bounds.size.y;
        rect.sizeDelta = new Vector2(contentWidth - Screen.width, 0);
      }
    }
  }
}
