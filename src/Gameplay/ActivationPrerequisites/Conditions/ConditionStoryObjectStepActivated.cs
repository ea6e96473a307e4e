/*
 * Holds once the chapter's story line has reached or passed a given object step at the given story
 * point. The line state is fetched synchronously on each read, and every story line promotion
 * marks the condition changed.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionStoryObjectStepActivated : ConditionBase
    {
        private readonly ElementId id;
        private readonly int storyObjectIndex;
        private readonly int storyObjectStep;

        public ConditionStoryObjectStepActivated(ElementId id, int storyObjectIndex, int storyObjectStep)
        {
            this.id = id;
            this.storyObjectIndex = storyObjectIndex;
            this.storyObjectStep = storyObjectStep;

            EventManager.Subscribe<EvStoryLinePromoted>(OnStoryLinePromoted);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvStoryLinePromoted>(OnStoryLinePromoted);
            base.Dispose();
        }

        private void OnStoryLinePromoted(EvStoryLinePromoted ev)
        {
            MarkChanged();
        }

        private bool IsShown(StoryLineState state)
        {
            // A later story point means this one is already behind, so the step counts as reached.
            if (id < state.storyPoint)
            {
                return true;
            }

            if (state.storyPoint == id)
            {
                // At the same point, a shown point, a higher object index, or the same index with
                // a step at or past the target all count; target index 2 step 1 is met by state
                // index 2 step 3.
                return state.shown
                    || state.storyObjectIndex > storyObjectIndex
                    || (state.storyObjectIndex == storyObjectIndex && state.storyObjectStep >= storyObjectStep);
            }

            return false;
        }

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast(new SyncStoryLineState(id.CaseId, id.ChapterId));
                var state = sync.state;
                return IsShown(state);
            }
        }
    }
}
