/*
 * Bonus popup that plays a Spine sequence on track 0 along with a sound: appear once, idle
 * looping, then disappear. When the idle entry ends it broadcasts bonus-animation-complete and
 * unsubscribes. A click broadcasts a speed-up request.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.LevelResults
{
    public class BonusNotification: Window
    {
        public SkeletonGraphic skeletonAnimation;

        public string appear = "appear";
        public string idle = "idle";
        public string disappear = "disappear";

        public float duration = 1f;

        public Sound soundId;

        private TrackEntry idleTrack;

        protected override void Start()
        {
            base.Start();

            skeletonAnimation.enabled = true;
            skeletonAnimation.Play(appear, false);
            // The idle entry is kept so the End handler can tell it apart from the appear and
            // disappear entries.
            idleTrack = skeletonAnimation.AnimationState.AddAnimation(0, idle, true, 0f);
            // Disappear is queued after the looping idle. The idle entry ending is what the
            // handler below reacts to.
            skeletonAnimation.AnimationState.AddAnimation(0, disappear, false, 1);
            skeletonAnimation.AnimationState.End += AnimationComplete;

            EventManager.Broadcast(new EvPlaySound(soundId));
        }

        private void AnimationComplete(TrackEntry track)
        {
            if (track == idleTrack)
            {
                EventManager.Broadcast(new EvBonusAnimationComplete());
                // Unsubscribing after the first match stops further End calls from reaching this
                // window.
                skeletonAnimation.AnimationState.End -= AnimationComplete;
            }
        }

        public void OnClick()
        {
            EventManager.Broadcast(new EvSpeedUpBonusEffect());
        }
    }
}
