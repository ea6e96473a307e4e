/*
 * Shifts an object left in world space as the camera moves right of the object's starting
 * position, on each EvLocationScrollChanged. The distance is measured in units of width and scaled
 * by lerp.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
    public class RoomParallaxEffect : MonoBehaviour
    {
        public float lerp;

        public float width;

        private Vector3 initialPosition; 

        private void Awake()
        {
            initialPosition = transform.position; 
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvLocationScrollChanged>(OnLocationScrollChanged);
        }

        private void OnLocationScrollChanged(EvLocationScrollChanged ev)
        {
            var delta = Camera.main.transform.position - initialPosition; 
            // A camera 4 units to the right with width 8 gives 0.5, and lerp 2 then moves the
            // object 1 unit left. A camera left of the start gives 0, so the object stays in
            // place.
            var coef = Mathf.Max(delta.x / width, 0);
            transform.position = initialPosition + Vector3.left * coef * lerp;
        }
    }
}
