/*
 * Drives a Spine boss portrait from a progress value. Zero or below restores the idle emotion,
 * values between 0 and 1 play the react animation, and 1 or more plays the final animation, each
 * queuing the idle loop afterwards. Emotions are shown through an optional HeroEmotionView. After
 * a react, a timer restores the idle emotion unless progress has reached 1 by then.
 */
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Story.Bosses
{
	[RequireComponent(typeof(SkeletonGraphic))]
	public class BossCharacter : MonoBehaviour
	{
		public HeroEmotion idleEmotion = HeroEmotion.None;
		public HeroEmotion reactEmotion = HeroEmotion.None;
		public HeroEmotion finalEmotion = HeroEmotion.None;
		public float emotionDuration;

		[SpineAnimation("", "")]
		public string idleAnimation;

		[SpineAnimation("", "")]
		public string reactAnimation;

		public Sound reactSound;

		[SpineAnimation("", "")]
		public string finalAnimation;

		private SkeletonGraphic skeletonGraphic;

		private float progress;

		private HeroEmotionView emotionView;

		[CanBeNull]
		private Timer timer;

		private void Awake()
		{
			skeletonGraphic = GetComponent<SkeletonGraphic>();
			emotionView = GetComponent<HeroEmotionView>();
		}

		private void Start()
		{
			progress = 0f;
			UpdateEmotion(idleEmotion, false);
		}

		private void OnDisable()
		{
			if (timer != null)
			{
				timer.Dispose();
			}
			timer = null;
		}

		public void OnProgressChanged(float progress)
		{
			this.progress = progress;
			// The react branch needs a non-empty reactAnimation; if it is empty, a progress such
			// as 0.5 falls through to the final branch instead.
			if (progress <= 0f)
			{
				UpdateEmotion(idleEmotion, true);
			}
			else if (progress < 1f && !string.IsNullOrEmpty(reactAnimation))
			{
				TriggerAnimation(reactAnimation, reactEmotion, true);
			}
			else if (!string.IsNullOrEmpty(finalAnimation))
			{
				TriggerAnimation(finalAnimation, finalEmotion, false);
			}
		}

		private void TriggerAnimation(string anim, HeroEmotion emotion, bool resetEmotionAfterDelay)
		{
			SpineUtils.Play(skeletonGraphic, anim, false);
			skeletonGraphic.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
			// The same reactSound is broadcast for the final animation as well.
			EventManager.Broadcast(new EvPlaySound(reactSound));
			UpdateEmotion(emotion, true);
			if (resetEmotionAfterDelay)
			{
				if (timer != null)
				{
					timer.Dispose();
				}
				// Any pending timer is disposed first so only one reset is scheduled; an
				// emotionDuration of 1.5 gives 1500 ms.
				timer = new Timer(TimerType.UnityLogic, (int)(emotionDuration * 1000), delegate
				{
					ReturnToIdleEmotion();
				});
			}
		}

		private void ReturnToIdleEmotion()
		{
			if (progress < 1f)
			{
				UpdateEmotion(idleEmotion, true);
			}
			timer = null;
		}

		private void UpdateEmotion(HeroEmotion emotion, bool showTransition)
		{
			// HeroEmotion.None leaves whatever emotion is currently shown.
			if (emotionView != null && emotion != HeroEmotion.None)
			{
				emotionView.SetupEmotion(emotion, showTransition);
			}
		}
	}
}
