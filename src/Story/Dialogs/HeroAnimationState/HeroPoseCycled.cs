/*
 * When the state is entered, it plays the static animation of the hero's current pose. It clears
 * triggerOnComplete before the base behaviour starts.
 */
using Assets.Scripts.AnimationState;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs.HeroAnimationState
{
    public class HeroPoseCycled : SpineAnimationBehavior
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            HeroViewBase hero = animator.gameObject.GetComponent<HeroViewBase>();
            this.animationClip = hero.GetStaticPoseAnimation();
            this.triggerOnComplete = null;
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
        }
    }
}
