/*
 * Reports whether the given story point has been shown by asking synchronously through the event
 * manager on each read. The promotion handler does not filter by point, so every story line
 * promotion marks the condition changed and the owner re-reads it.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionStoryPointCompleted : ConditionBase
    {
        private readonly ElementId storyPoint;

        public ConditionStoryPointCompleted(ElementId storyPoint)
        {
            this.storyPoint = storyPoint;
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

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast(new SyncStoryPointShown(storyPoint));
                return sync.shown;
            }
        }
    }
}
