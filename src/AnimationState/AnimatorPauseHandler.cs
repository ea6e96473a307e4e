/*
 * While enabled, freezes or resumes the assigned Animator whenever the game timer is toggled, by
 * setting its speed to 0 or 1.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class AnimatorPauseHandler : MonoBehaviour
    {
        public Animator animator;

        void OnEnable()
        {
            EventManager.Subscribe<EvToggleGameTimer>(OnToggleGameTimer);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<EvToggleGameTimer>(OnToggleGameTimer);
	    }
	
	    private void OnToggleGameTimer(EvToggleGameTimer ev)
	    {
	    	animator.speed = ev.enabled ? 1f : 0f;
	    }
    }
}
