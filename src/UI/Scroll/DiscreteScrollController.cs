/*
 * Start jumps straight to the starting page, converted to zero-based. Update moves the normalized
 * position toward the target page by snapSpeed per second, unless a drag is in progress. OnEndDrag
 * picks the page nearest to where the drag stopped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Scroll
{
    /// <summary>
    /// Snaps a horizontal ScrollRect to whole pages, one per child of its content. startingPage
    /// counts from 1.
    /// </summary>
    public class DiscreteScrollController : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public ScrollRect scroll;
        public int startingPage = 1;
        public float snapSpeed = 10f;

        int targetPage;
        bool dragging;

        void Start()
        {
            targetPage = startingPage - 1;
            scroll.horizontalNormalizedPosition = PagePosition(targetPage);
        }

        void Update()
        {
            if (!dragging)
            {
                scroll.horizontalNormalizedPosition = Mathf.MoveTowards(scroll.horizontalNormalizedPosition,
                    PagePosition(targetPage), snapSpeed * Time.deltaTime);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
            // Zeroes the ScrollRect's inertia, so it does not keep sliding while Update snaps.
            scroll.StopMovement();
            // Nearest page: with 5 pages and position 0.6, 0.6 × 4 = 2.4, which rounds to page 2.
            targetPage = Mathf.RoundToInt(scroll.horizontalNormalizedPosition * Mathf.Max(0, PageCount - 1));
        }

        int PageCount
        {
            get { return scroll.content.childCount; }
        }

        float PagePosition(int page)
        {
            // With one page or none there is no span to divide, so the position is 0.
            return PageCount > 1 ? Mathf.Clamp01((float) page / (PageCount - 1)) : 0f;
        }
    }
}
