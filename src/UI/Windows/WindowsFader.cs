/*
 * Keeps a shared fader canvas in step with EvToggleWindowsFader while enabled. Each event sets the
 * animator's "enabled" bool and moves the canvas to the event's sorting order and layer.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(Animator))]
    public class WindowsFader : MonoBehaviour
    {
        private Animator animator;
        private Canvas canvas;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            canvas = GetComponent<Canvas>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvToggleWindowsFader>(OnToggleWindowsFader);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvToggleWindowsFader>(OnToggleWindowsFader);
        }

        private void OnToggleWindowsFader(EvToggleWindowsFader ev)
        {
            animator.SetBool("enabled", ev.enabled);
            // Sorting is applied even when disabling, so EvToggleWindowsFader(false) also moves
            // the fader to order 0 on layer id 0.
            canvas.sortingOrder = ev.sortingOrder;
            canvas.sortingLayerID = ev.sortingLayerId;
        }
    }
}
