/*
 * Mask image placed over a tutorial anchor that forwards pointer input to the anchor's touch
 * target. Every event looks up the anchor by id through a sync query, so a missing anchor or a
 * null touch target drops the event. For down, drag and up, targets carrying a Pin are routed to
 * the scene's PinsTouchHandler. Other targets receive the event through their own matching handler
 * interface.
 */
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Tutorial
{
  [RequireComponent(typeof(Image))]
  public class TutorialMask : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerClickHandler
  {
    public Image decor;

    private Image maskImage;
    private TutorialAnchorId id;

    public TutorialMask()
    {
    }

    private void Awake()
    {
      maskImage = GetComponent<Image>();
    }

    /// <summary>
    /// Stores the anchor id used by later pointer lookups and gives both the mask and the decor the
    /// same size.
    /// </summary>
    public void Show(TutorialAnchorId id, Vector2 size)
    {
      this.id = id;
      maskImage.rectTransform.sizeDelta = size;
      decor.rectTransform.sizeDelta = size;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      var anchor = EventManager.SyncBroadcast(new SyncTutorialAnchor(id));
      var touchTarget = anchor.touchTargerOrNull;
      if (touchTarget != null)
      {
        // Pin objects are handled by the first PinsTouchHandler found in the scene rather than by
        // the pin itself.
        if (touchTarget.GetComponent<Pin>() != null)
          FindObjectOfType<PinsTouchHandler>().OnPointerDown(eventData);
        else
        {
          var handler = touchTarget.GetComponent<IPointerDownHandler>();
          if(handler != null)
            handler.OnPointerDown(eventData);
        }
      }
    }

    public void OnDrag(PointerEventData eventData)
    {
      var anchor = EventManager.SyncBroadcast(new SyncTutorialAnchor(id));
      var touchTarget = anchor.touchTargerOrNull;
      if (touchTarget != null)
      {
        if (touchTarget.GetComponent<Pin>() != null)
          FindObjectOfType<PinsTouchHandler>().OnDrag(eventData);
        else
        {
          var handler = touchTarget.GetComponent<IDragHandler>();
          if (handler != null)
            handler.OnDrag(eventData);
        }
      }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      var anchor = EventManager.SyncBroadcast(new SyncTutorialAnchor(id));
      var touchTarget = anchor.touchTargerOrNull;
      if (touchTarget != null)
      {
        if (touchTarget.GetComponent<Pin>() != null)
          FindObjectOfType<PinsTouchHandler>().OnPointerUp(eventData);
        else
        {
          var handler = touchTarget.GetComponent<IPointerUpHandler>();
          if (handler != null)
            handler.OnPointerUp(eventData);
        }
      }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      // The tap event is sent before forwarding, even when no touch target exists, and clicks have
      // no Pin special case.
      EventManager.Broadcast(new EvTutorialAnchorTap(id));

      var anchor = EventManager.SyncBroadcast(new SyncTutorialAnchor(id));
      var touchTarget = anchor.touchTargerOrNull;
      if (touchTarget != null)
      {
        var handler = touchTarget.GetComponent<IPointerClickHandler>();
        if(handler != null)
          handler.OnPointerClick(eventData);
      }
    }
  }
}
