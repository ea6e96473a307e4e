// Stand-in for Unity UI's Selectable, Button, Toggle and InputField (engine API, own code).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Reads only the flag; in Unity a parent CanvasGroup that disallows interaction also makes
        /// this false.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }

        /// <summary>
        /// Any pointer button clicks here; Unity's Button invokes onClick for the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                clicked.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private ToggleEvent valueChanged = new ToggleEvent();
        private bool on;

        public ToggleEvent onValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    valueChanged.Invoke(on);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        private string content = string.Empty;

        public string text
        {
            get { return content; }
            set { content = value ?? string.Empty; }
        }
    }
}
