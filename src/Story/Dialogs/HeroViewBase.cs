using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using Assets.Scripts.Utils.Timers;
using Newtonsoft.Json.Utilities;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(HeroEmotionView))]
    public abstract class HeroViewBase : MonoBehaviour
    {
        #region Public members

        public HeroId id;
        public string heroName;
        public HeroPoseId defaultPoseId;
        public HeroPoseDesc[] posesDesc;
        public HeroPoseId[] idlePoses = { HeroPoseId.Idle1 };

        #endregion

        #region Public functions

        public void UpdateEmotion(HeroEmotion emotion, bool showTransition)
        {
            emotionsView.SetupEmotion(emotion, showTransition);
        }

        public void ScheduleAnimation(HeroPoseId animId, bool switchAnimationInstantly, HeroEmotion emotion, bool showEmotionTransition)
        {
    		// NOTE: HeroPoseId.None means switch to Idle pose. It is better to setup it in data, but data was designed lazy, lol.
            if (animId == HeroPoseId.None)
            {
                SwitchIdlePose();
            }
            else if (posesDesc.Any(x => x.id == animId))
            {
                scheduledPoseIndex = posesDesc.IndexOf(x => x.id == animId);
            }
            
            emotionsView.SetupEmotion(emotion, showEmotionTransition);

            if (switchAnimationInstantly)
            {
                animator.SetTrigger("SwitchPoseInstantly");
            }

            // NOTE: We schedule animation separately becouse in other case we must find all possible pairs of (currentAnimation, targetAnimation)
            // It is easy to find pair for target animation. To avoid searching for current animation it is better to
            // split semantic of animations. In other words, state of animation state machine now can contain extra logic
            // for instance : if current animation random idle animation we skip "Switch pose" animation.
            // This is a little bit complicated for dialog state machine.
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public string HeroName { get { return heroName; } }

        public void SwitchIdlePose()
        {
            var currentPoseDesc = posesDesc[currentPoseIndex];
            var availableIdle = idlePoses.Where(x => x != currentPoseDesc.id && posesDesc.Any(p => p.id == x)).ToArray();
            if (availableIdle.Length > 0)
            {
                var newIdlePose = availableIdle.Random();
                scheduledPoseIndex = posesDesc.IndexOf(x => x.id == newIdlePose);
            }
        }

        public bool HasIdleAnimation()
        {
            var currentPoseDesc = GetCurrentPoseDesc();
            return (currentPoseDesc.idleAnimations != null) && (currentPoseDesc.idleAnimations.Length > 0);
        }

        public bool NeedSwitchPose()
        {
            return scheduledPoseIndex != currentPoseIndex;
        }

        public void MarkPoseTransitionComplete()
        {
            currentPoseIndex = scheduledPoseIndex;
        }

        public string GetStaticPoseAnimation()
        {
            return GetCurrentPoseDesc().staticAnimation;
        }

        public long GetDelayForIdleAnimation()
        {
            var currentPoseDesc = GetCurrentPoseDesc();
            return (long)((currentPoseDesc.minDelayInSec + UnityEngine.Random.value * (currentPoseDesc.maxDelayInSec - currentPoseDesc.minDelayInSec)) * 1000);
        }

        public string RandomIdleAnimationForCurrentPose()
        {
            var currentPoseDesc = GetCurrentPoseDesc();
            if (currentPoseDesc.idleAnimations.Length > 0)
            {
                return currentPoseDesc.idleAnimations.Random();
            }
            return null;
        }

        public HeroPoseTranstion GetScheduledTransition()
        {
            var currentPoseDesc = GetCurrentPoseDesc();
            var index = currentPoseDesc.transitions.IndexOf(x => x.to == scheduledPoseIndex);
            if (index != -1)
            {
                return currentPoseDesc.transitions[index];
            }

            Debug.LogWarningFormat("Transition not found for from {0} to {1} for {2}", currentPoseIndex, scheduledPoseIndex, id);
            return default(HeroPoseTranstion);
        }

        #endregion

        #region Private functions

        protected virtual void Awake()
        {
            emotionsView = GetComponent<HeroEmotionView>();
            animator = GetComponent<Animator>();

            // find default pose index
            currentPoseIndex = Array.FindIndex(posesDesc, x => x.id == defaultPoseId);
            if (currentPoseIndex == -1)
            {
                currentPoseIndex = 0;
            }

            // reset to default pose
            scheduledPoseIndex = currentPoseIndex;
        }

        HeroPoseDesc GetCurrentPoseDesc()
        {
            if (0 <= currentPoseIndex && currentPoseIndex < posesDesc.Length)
            {
                return posesDesc[currentPoseIndex];
            }
            Debug.LogWarningFormat("Hero pose not found {0}", currentPoseIndex);
            return default(HeroPoseDesc);
        }

        #endregion

        #region Private fileds

        HeroEmotionView emotionsView;
        UnityAction onAnimationComplete;
        int currentPoseIndex;
        int scheduledPoseIndex;
        Animator animator;

        #endregion
    }
}
