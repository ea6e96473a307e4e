/*
 * Plays one of a list of animator states chosen by index, using a default for indexes out of
 * range. When a new animation starts, it broadcasts EvStoryObjectTriggered with the current
 * chapter's story line state. It broadcasts again with true when OnAnimationComplete is called.
 */
using System;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using UnityEngine;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Story
{
    [RequireComponent(typeof(Animator))]
	[Obsolete]
	public class AnimationStateSelector : AnimationStateSelectorBase, IAnimated
	{
		public string defaultAnim;
		public string[] animations;
		Animator animator;
		string currentAnim;
        StoryLineState state;

        protected override void Awake () {
            animator = GetComponent<Animator>();
            base.Awake();
        }
        
		protected override void OnEnableLocationObjects (EvEnableLocationObjects ev)
		{
			base.OnEnableLocationObjects (ev);
            // Replays the last chosen animation, if any, when location objects are enabled.
            if (!string.IsNullOrEmpty(currentAnim))
            {
                LogUtils.LogTraceTeal("OnEnableLocationObjects " + currentAnim);
                animator.Play(currentAnim);
            }
        }

        protected override void TriggerAnim (int index)
		{
			// For example, with three animations, an index of 3 or -1 gives defaultAnim.
			string newAnim = (index >= animations.Length || index < 0 ? defaultAnim : animations [index]);
			// Asking again for the animation already playing does nothing, and nothing is
			// broadcast.
			if (currentAnim != newAnim) {
				LogUtils.LogTraceTeal("current " + currentAnim + " new:" + newAnim + " " + index);
                currentAnim = newAnim;
				animator.Play (newAnim);
                SyncCurrentChapter syncChapter = EventManager.SyncBroadcast(new SyncCurrentChapter());
                state = EventManager.SyncBroadcast(new SyncStoryLineState(syncChapter.caseId, syncChapter.chapterId)).state;
                EventManager.Broadcast(new EvStoryObjectTriggered(state));
            }
		}

        public void OnAnimationComplete ()
        {
            // Sends the state saved when the animation started, not a fresh query.
            EventManager.Broadcast(new EvStoryObjectTriggered(state, true));
        }
    }
}
