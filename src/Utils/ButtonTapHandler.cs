/*
 * Turns a bus event into an inspector event. While enabled it listens for EvButtonUp and invokes
 * onButtonTap whenever the released key is the configured code (Escape is the key Unity reports
 * for the Android back button).
 */
using UnityEngine;
using UnityEngine.Events;


namespace Assets.Scripts.Utils
{
    public struct EvButtonUp
    {
        public KeyCode code;
        
        public EvButtonUp(KeyCode code)
        {
            this.code = code;
        }
    }
    
    public class ButtonTapHandler : MonoBehaviour
    {
        public KeyCode code;
        public UnityEvent onButtonTap;
        
        public void OnEnable()
        {
            EventManager.Subscribe<EvButtonUp>(OnButtonUp);
        }
        
        public void OnDisable()
        {
            EventManager.Unsubscribe<EvButtonUp>(OnButtonUp);
        }

        private void OnButtonUp(EvButtonUp ev)
        {
            if (ev.code == code)
            {
                onButtonTap.Invoke();
            }
        }
    }
}
