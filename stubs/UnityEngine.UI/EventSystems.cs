// Stand-in for Unity UI's UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, pointer handler interfaces; engine API, own code).
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>
    /// Empty here, so nothing polls input or dispatches pointer events and these handlers run only
    /// when called directly; Unity's EventSystem does both each frame.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
    }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
