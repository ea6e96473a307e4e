/*
 * When the state is entered, it asks the hero view on the animator's object for a random idle clip
 * of its current pose. It sets that clip before letting the base Spine behaviour start.
 */
using Assets.Scripts.AnimationState;
using UnityEngine;
using Spine.Unity;

namespace Assets.Scripts.Story.Dialogs.HeroAnimationState
{
    public class HeroIdleState : SpineAnimationBehavior
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            HeroViewBase hero = animator.gameObject.GetComponent<HeroViewBase>();
            // NOTE: Get random idle animation
            this.animationClip = hero.RandomIdleAnimationForCurrentPose();
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
        }
    }
}
