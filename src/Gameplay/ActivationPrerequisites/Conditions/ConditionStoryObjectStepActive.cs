/*
 * Holds only while the story line sits exactly on the given story point, object index and step,
 * and the story object there reports itself active. Both the line state and the object's activity
 * are queried synchronously, and every promotion marks the condition changed.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionStoryObjectStepActive : ConditionBase
    {
        private readonly ElementId id;
        private readonly int storyObjectIndex;
        private readonly int storyObjectStep;

        public ConditionStoryObjectStepActive(ElementId id, int storyObjectIndex, int storyObjectStep)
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

        private bool IsCompleted(StoryLineState state)
        {
            // Any later step makes this false again, so target step 2 with state step 3 fails. The
            // activity query runs last, and because && short-circuits it runs only when all three
            // positions match.
            return id == state.storyPoint
                && storyObjectIndex == state.storyObjectIndex
                && storyObjectStep == state.storyObjectStep
                && EventManager.SyncBroadcast(new SyncStoryObjectIsActive(id, storyObjectIndex)).isActive;
        }

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast(new SyncStoryLineState(id.CaseId, id.ChapterId));
                var state = sync.state;
                return IsCompleted(state);
            }
        }
    }
}
