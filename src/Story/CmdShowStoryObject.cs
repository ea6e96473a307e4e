/*
 * Spawns one story object and tracks when it finishes. Execute keeps the executor, instantiates
 * the prefab and takes its IStoryObject component. It activates that component with this command
 * and a StoryLineState made from the story point, object index and initial step. The story object
 * later calls MarkComplete, which sets Completed and asks the stored executor to re-check
 * completion.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class CmdShowStoryObject: ICommand
    {
        private readonly GameObject prefab;
        /// <summary>
        /// Stays null until Execute runs, so a MarkComplete before that only sets Completed.
        /// </summary>
        private Executor executorOrNull = null;
        private readonly int storyObjectIndex;
        private readonly int storyObjectInitialStep;
        private readonly ElementId storyPoint;
        public bool Completed { get; private set; } = false;
        
        public CmdShowStoryObject(GameObject prefab, ElementId storyPoint, int storyObjectIndex, int storyObjectInitialStep)
        {
            this.prefab = prefab;
            this.storyObjectInitialStep = storyObjectInitialStep;
            this.storyPoint = storyPoint;
            this.storyObjectIndex = storyObjectIndex;
            this.storyObjectInitialStep = storyObjectInitialStep;
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            var instance = Object.Instantiate(prefab).GetComponent<IStoryObject>();
            instance.Activate(this, new StoryLineState(storyPoint, storyObjectIndex, storyObjectInitialStep));
        }

        public void MarkComplete()
        {
            Completed = true;
            if (executorOrNull != null)
            {
                executorOrNull.ValidateCompletion();
            }
        }
        
        public void Dispose() {}
    }
}
