/*
 * Turns pointer events into pin taps. Pressing raycasts from the main camera into the 3D physics
 * scene and highlights the pin that was hit. Dragging off that pin cancels the selection.
 * Releasing over the same pin within pinTouchThreshold pixels of the press calls Pin.OnTouch. All
 * three handlers do nothing while PlayerInputLocked mode is on. The flag is read in Start and kept
 * current through EvModeChanged.
 */
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Gameplay.Location
{
    public class PinsTouchHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        /// <summary>
        /// Measured in screen pixels. A press at (100,100) and release at (110,115) are about 18
        /// apart and count as a tap. A release at (100,130) is 30 away and does not.
        /// </summary>
        private const float pinTouchThreshold = 20f;

        private Vector3 touchBeganPosition;
        private Assets.Scripts.Gameplay.Location.Pin.Pin selectedPin;
        
        /// <summary>
        /// Stays false until Start reads the current mode.
        /// </summary>
        private bool inputAllowed;

        private void OnEnable()
        {
            EventManager.Subscribe<EvModeChanged>(OnPlayerInputModeChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvModeChanged>(OnPlayerInputModeChanged);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!inputAllowed)
            {
                return;
            }
            
            var pin = TryHitPin(eventData.position);
            if (pin)
            {
                SetSelectedPin(pin);
                touchBeganPosition = eventData.position;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!inputAllowed)
            {
                return;
            }
            
            // Leaving the pin clears the selection, and moving back does not restore it, because
            // only a press selects a pin.
            if (selectedPin && TryHitPin(eventData.position) != selectedPin)
            {
                SetSelectedPin(null);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!inputAllowed)
            {
                return;
            }
            
            if (selectedPin && TryHitPin(eventData.position) == selectedPin &&
                Vector3.Distance(touchBeganPosition, eventData.position) < pinTouchThreshold)
            {
                selectedPin.OnTouch();
            }

            // The selection is cleared after every release, whether or not it counted as a tap.
            SetSelectedPin(null);
        }

        private void Start()
        {
            // Reads the current mode once. Later changes arrive through OnPlayerInputModeChanged.
            inputAllowed = !EventManager.SyncBroadcast(new SyncModeState(Mode.PlayerInputLocked)).enabled;
        }

        private void OnPlayerInputModeChanged(EvModeChanged ev)
        {
            if (ev.mode == Mode.PlayerInputLocked)
            {
                inputAllowed = !ev.enabled;
            }
        }

        private static Assets.Scripts.Gameplay.Location.Pin.Pin TryHitPin(Vector3 position)
        {
            RaycastHit hit;
            var ray = Camera.main.ScreenPointToRay(position);
            if (Physics.Raycast(ray, out hit))
            {
                var pinGameObject = hit.transform.gameObject;
                // The collider may belong to a child object, so the search walks up the parents to
                // find the owning Pin. Physics.Raycast only hits 3D colliders.
                return pinGameObject == null ? null : pinGameObject.GetComponentInParent<Assets.Scripts.Gameplay.Location.Pin.Pin>();
            }

            return null;
        }

        private void SetSelectedPin(Assets.Scripts.Gameplay.Location.Pin.Pin pin)
        {
            // The previous pin is un-highlighted first, so at most one pin shows Touched at a
            // time.
            if (selectedPin)
            {
                selectedPin.Touched = false;
            }

            selectedPin = pin;
            if (selectedPin)
            {
                selectedPin.Touched = true;
            }
        }
    }
}
