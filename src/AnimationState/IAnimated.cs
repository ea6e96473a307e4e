/*
 * Callback contract for an animation-driven object that needs to be told when an animation
 * finishes or completes a loop.
 */
namespace Assets.Scripts.AnimationState
{
    public interface IAnimated
    {
        /// <summary>
        /// Once the animation has completed once, playing exactly the duration of the state after the transition, 
        /// call OnAnimationComplete on the Animator object triggering the animation transition. 
        /// If the animation is looping, call it at the end of each loop
        /// </summary>
        void OnAnimationComplete();
    }
}
