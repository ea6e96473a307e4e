/*
 * Init creates one toggle per page from the prefab under the container. It then listens for scroll
 * changes and sets the toggles from the current position right away. OnDestroy removes that
 * listener. Until Init runs, the array is empty and a scroll change turns nothing on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Scroll
{
    /// <summary>
    /// One toggle per page of a horizontal ScrollRect; the toggle of the page in view is on.
    /// </summary>
    public class ScrollIndicatorController : MonoBehaviour
    {
        public ScrollRect scroll;
        public UnityEngine.UI.Toggle indicatorPrefab;
        public Transform container;

        UnityEngine.UI.Toggle[] indicators = new UnityEngine.UI.Toggle[0];

        public void Init(int pages)
        {
            indicators = new UnityEngine.UI.Toggle[pages];
            for (int i = 0; i < pages; i++)
            {
                indicators[i] = Instantiate(indicatorPrefab, container);
            }
            scroll.onValueChanged.AddListener(OnScrollChanged);
            OnScrollChanged(scroll.normalizedPosition);
        }

        void OnDestroy()
        {
            scroll.onValueChanged.RemoveListener(OnScrollChanged);
        }

        void OnScrollChanged(Vector2 position)
        {
            // Same rounding as the page snap: 4 toggles at x = 0.7 gives 0.7 × 3 = 2.1, so toggle
            // 2 is on.
            int current = Mathf.RoundToInt(position.x * Mathf.Max(0, indicators.Length - 1));
            for (int i = 0; i < indicators.Length; i++)
            {
                indicators[i].isOn = i == current;
            }
        }
    }
}
