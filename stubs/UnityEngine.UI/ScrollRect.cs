// Stand-in for Unity UI's ScrollRect (engine API, own code; no layout: the normalized position is kept as set).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        private ScrollRectEvent valueChanged = new ScrollRectEvent();
        private Vector2 position;
        private Vector2 reportedPosition;

        public ScrollRectEvent onValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { position = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { position = new Vector2(value, position.y); }
        }

        public virtual void StopMovement()
        {
            velocity = Vector2.zero;
        }

        // As in Unity, a moved position is reported once per frame, after the scripts' updates.
        protected virtual void LateUpdate()
        {
            if (position != reportedPosition)
            {
                reportedPosition = position;
                valueChanged.Invoke(position);
            }
        }
    }
}
