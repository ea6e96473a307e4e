/*
 * Runs story point events as a story step. StoryObjectTriggerEvent queues a story-line promotion,
 * one CmdTriggerStoryPointEvent per entry of storyEvent in array order, then MarkComplete. Each
 * trigger command broadcasts EvStoryEventTrigger and counts matching EvStoryEventTriggered
 * replies, completing whenever none are pending. Listeners can therefore hold a step open by
 * reporting a start and later a finish.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story
{
    /// <summary>
    /// Asks listeners to run the given story point event.
    /// </summary>
    public struct EvStoryEventTrigger
    {
        public readonly StoryPointEvent storyEvent;

        public EvStoryEventTrigger(StoryPointEvent storyEvent)
        {
            this.storyEvent = storyEvent;
        }
    }

    public struct EvStoryEventTriggered
    {
        public readonly StoryPointEvent storyEvent;
        /// <summary>
        /// False adds one pending listener to the command for the same event, true removes one.
        /// </summary>
        public readonly bool completed;

        public EvStoryEventTriggered(StoryPointEvent storyEvent, bool completed = false)
        {
            this.storyEvent = storyEvent;
            this.completed = completed;
        }
    }

    public class CmdTriggerStoryPointEvent: ICommand
    {
        private readonly StoryPointEvent storyEvent;
        private Executor executorOrNull = null;
        public bool Completed { get; private set; }
        private int pendingObjects = 0;

        public CmdTriggerStoryPointEvent(StoryPointEvent storyEvent)
        {
            this.storyEvent = storyEvent;
        }
        
        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            // Subscribing before the broadcast catches replies sent while it is handled; with no
            // replies the count stays zero and the command completes at once.
            EventManager.Subscribe<EvStoryEventTriggered>(OnStoryEventTriggered);
            EventManager.Broadcast(new EvStoryEventTrigger(storyEvent));
            
            ValidateCompletion();
        }

        public void Dispose()
        {
            EventManager.Unsubscribe<EvStoryEventTriggered>(OnStoryEventTriggered);
        }

        private void OnStoryEventTriggered(EvStoryEventTriggered ev)
        {
            if (ev.storyEvent == storyEvent)
            {
                // One listener reporting a start gives 1, then its finish gives 0 and completes
                // the command; a finish with nothing pending is clamped to 0.
                pendingObjects += ev.completed ? -1 : 1;
                if (pendingObjects < 0)
                {
                    pendingObjects = 0;
                }
                ValidateCompletion();
            }
        }

        private void ValidateCompletion()
        {
            Completed = pendingObjects == 0;
            if (Completed && executorOrNull != null)
            {
                executorOrNull.ValidateCompletion();
            }
        }
    }
    
    public class StoryObjectTriggerEvent: MonoBehaviour, IStoryObject
    {
        private readonly Executor executor = new Executor(nameof(StoryObjectTriggerEvent));
        private CmdShowStoryObject cmdOrNull = null;
        public StoryPointEvent[] storyEvent;

        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            executor.AddCommand(new CmdBroadcastEvent<EvPromoteStoryLine>(new EvPromoteStoryLine(state)));
            // An empty array queues only the promotion and MarkComplete.
            foreach (var e in storyEvent)
            {
                executor.AddCommand(new CmdTriggerStoryPointEvent(e));
            }
            executor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
        }

        public void Dispose()
        {
            executor.Dispose();
        }

        public int StepsCount { get; private set; } = 0;
        public CameraMarkerDesc InitialCameraPosition { get; private set; } = default;

        private void MarkComplete()
        {
            if (cmdOrNull != null)
            {
                cmdOrNull.MarkComplete();
                cmdOrNull = null;
            }

            Destroy(gameObject);
        }
    }
}
