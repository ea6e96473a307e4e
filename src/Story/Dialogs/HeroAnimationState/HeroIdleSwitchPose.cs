/*
 * When the state is entered, it plays the clip of the transition from the hero's current pose to
 * its scheduled pose, after that transition's delay.
 */
using Assets.Scripts.AnimationState;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs.HeroAnimationState
{
    public class HeroIdleSwitchPose : SpineAnimationBehavior
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            HeroViewBase hero = animator.gameObject.GetComponent<HeroViewBase>();
            HeroPoseTranstion transtion = hero.GetScheduledTransition();
            this.animationClip = transtion.anim;
            this.delay = transtion.delayInSec;
            // Marked complete on entering, not when the clip ends, so NeedSwitchPose turns false
            // at once and HeroPoseState does not fire SwitchPose again.
            hero.MarkPoseTransitionComplete();
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
        }
    }
}
