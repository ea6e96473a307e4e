/*
 * Plays an animator state when a story event it lists is triggered, and reports the start and the
 * end. EvStoryEventTriggered is broadcast once with the event when the animation starts, and again
 * with true when OnAnimationComplete is called. Only one event is pending at a time; it is kept in
 * scheduledEvent, with None meaning nothing is pending.
 */
using UnityEngine;
using Assets.Scripts.UI;
using System;
using Assets.Scripts.AnimationState;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Story
{
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(WorldCameraCanvas))]
	public class AnimatedStoryObject : MonoBehaviour, IAnimated
    {
        public AnimatorStoryState[] states;
        Animator animator;
        StoryPointEvent scheduledEvent;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvStoryEventTrigger>(OnStoryEventTrigger);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvStoryEventTrigger>(OnStoryEventTrigger);
        }

        private void OnStoryEventTrigger(EvStoryEventTrigger ev)
        {
            foreach (AnimatorStoryState state in states)
            {
                // The first matching entry in states wins.
                if (ev.storyEvent == state.storyEvent)
                {
                    // Closes any pending event first. If an event is triggered again before it
                    // completes, its end notice still goes out before the new start.
                    MarkEventHandled();
                    scheduledEvent = state.storyEvent;
                    EventManager.Broadcast(new EvStoryEventTriggered(scheduledEvent));
                    // Layer -1 with time 0 restarts the named state from the beginning.
                    animator.Play(state.animatorStateName, -1, 0.0f);
                    break;
                }
            }
        }

        public void OnAnimationComplete()
        {
            MarkEventHandled();
        }

        private void MarkEventHandled()
        {
            if (scheduledEvent != StoryPointEvent.None)
            {
                EventManager.Broadcast(new EvStoryEventTriggered(scheduledEvent, true));
                scheduledEvent = StoryPointEvent.None;
            }
        }

        public void Dispose()
        {
        }
    }
}
