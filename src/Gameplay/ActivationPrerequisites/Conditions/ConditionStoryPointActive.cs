/*
 * Holds while the chapter's story line sits on the given story point and that point has not been
 * shown yet. The state is read synchronously on each access, and every story line promotion marks
 * the condition changed.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionStoryPointActive : ConditionBase
    {
        private readonly ElementId id;

        public ConditionStoryPointActive(ElementId id)
        {
            this.id = id;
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
                var state = EventManager.SyncBroadcast(new SyncStoryLineState(id.CaseId, id.ChapterId)).state;
                // Once the point is shown, or the line moves to another point, this becomes false.
                return id == state.storyPoint && !state.shown;
            }
        }
    }
}
