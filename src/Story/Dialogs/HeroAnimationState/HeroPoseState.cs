/*
 * Plays the current pose's static animation and polls the hero on every update. A pending pose
 * switch fires SwitchPose. Otherwise, once the random idle delay has passed and the pose has idle
 * animations, it fires PlayIdle.
 */
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.AnimationState;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs.HeroAnimationState
{
    public class HeroPoseState : SpineAnimationBehavior
    {
        HeroViewBase hero;
        long timeOnStart;
        /// <summary>
        /// Milliseconds from GetDelayForIdleAnimation: min 2 s, max 4 s and a random value of 0.5
        /// give 3000; zero turns idle playback off.
        /// </summary>
        long delayForIdle;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            timeOnStart = GlobalTimer.GetCurentTime(TimerType.UnityGraphic);
            hero = animator.gameObject.GetComponent<HeroViewBase>();
            delayForIdle = hero.GetDelayForIdleAnimation();
            this.animationClip = hero.GetStaticPoseAnimation();
            this.triggerOnComplete = null;
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            long deltaTime = GlobalTimer.GetCurentTime(TimerType.UnityGraphic) - timeOnStart;
            if (hero.NeedSwitchPose())
            {
                // Checked first, so a scheduled pose change always wins over an idle animation due
                // in the same frame.
                animator.SetTrigger("SwitchPose");
            }
            else if (delayForIdle > 0 && hero.HasIdleAnimation() && deltaTime >= delayForIdle)
            {
                animator.SetTrigger("PlayIdle");
            }
        }
    }
}
