// Stand-in for Unity UI's CanvasScaler, GraphicRaycaster and GridLayoutGroup (engine API, own code; values only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public ScreenMatchMode screenMatchMode { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }

    /// <summary>
    /// Arranges no children, unlike Unity's GridLayoutGroup; only the count is kept.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        private int count = 2;

        public int constraintCount
        {
            get { return count; }
            set { count = Mathf.Max(1, value); }
        }
    }
}
