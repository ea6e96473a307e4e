/*
 * Waits for scene objects to finish each step of a story object. StoryObjectTrigger queues one
 * CmdWaitStoryObjectsCompletion for each remaining step, then MarkComplete. Each wait command
 * promotes the story line to its step and counts EvStoryObjectTriggered events whose story point,
 * object index and step all match. A wait command is complete whenever that count is zero.
 */
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public struct EvStoryObjectTriggered
    {
        public readonly StoryLineState state;
        /// <summary>
        /// False adds one pending object to the matching wait command, true removes one.
        /// </summary>
        public readonly bool completed;

        public EvStoryObjectTriggered(StoryLineState state, bool completed = false)
        {
            this.state = state;
            this.completed = completed;
        }
    }

    public class CmdWaitStoryObjectsCompletion: ICommand
    {
        private readonly StoryLineState state;
        private Executor executorOrNull = null;
        public bool Completed { get; private set; }
        private int pendingObjects = 0;

        public CmdWaitStoryObjectsCompletion(StoryLineState state)
        {
            this.state = state;
        }
        
        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            // The subscription comes before the broadcast so replies sent while it is handled are
            // counted; if the count is still zero afterwards, the command completes at once.
            EventManager.Subscribe<EvStoryObjectTriggered>(OnStoryObjectTriggered);
            EventManager.Broadcast(new EvPromoteStoryLine(state));
            
            ValidateCompletion();
        }

        public void Dispose()
        {
            EventManager.Unsubscribe<EvStoryObjectTriggered>(OnStoryObjectTriggered);
        }

        private void OnStoryObjectTriggered(EvStoryObjectTriggered ev)
        {
            if (ev.state.storyPoint == state.storyPoint && ev.state.storyObjectIndex == state.storyObjectIndex && ev.state.storyObjectStep == state.storyObjectStep)
            {
                // Two start reports give 2, one finish gives 1, and the second finish gives 0 and
                // completes. An extra finish at 0 is clamped and stays 0, and a new start after
                // completion sets Completed back to false.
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
    
    public class StoryObjectTrigger: MonoBehaviour, IStoryObject
    {
        private readonly Executor executor = new Executor(nameof(StoryObjectTrigger));
        private CmdShowStoryObject cmdOrNull = null;
        public int stepsCount = 1;

        public void Activate(CmdShowStoryObject cmd, StoryLineState state)
        {
            cmdOrNull = cmd;
            // With stepsCount 3 and a state step of 1 this queues waits for steps 1 and 2; a state
            // step at or past stepsCount queues only MarkComplete.
            for (int i = state.storyObjectStep; i < stepsCount; i++)
            {
                var stepState = new StoryLineState(state.storyPoint, state.storyObjectIndex, i);
                executor.AddCommand(new CmdWaitStoryObjectsCompletion(stepState));
            }
            executor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
        }

        public void Dispose()
        {
            executor.Dispose();
        }

        public int StepsCount => stepsCount;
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
