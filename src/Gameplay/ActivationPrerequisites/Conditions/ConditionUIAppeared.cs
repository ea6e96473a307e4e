/*
 * Holds when the given UI visibility group reports all its elements visible, read synchronously on
 * each access. Only visibility events that show something and list this group mark the condition
 * changed.
 */
using System.Linq;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionUIAppeared : ConditionBase
    {
        private readonly UIVisibilityGroup uiGroupId;

        public ConditionUIAppeared(UIVisibilityGroup uiGroupId)
        {
            this.uiGroupId = uiGroupId;
            EventManager.Subscribe<EvUIVisilibityStateChanged>(OnUIVisibilityChanged);
        }

        public override bool Completed
        {
            get
            {
                return EventManager.SyncBroadcast(new SyncUIVisibilityState(uiGroupId)).allVisible;
            }
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvUIVisilibityStateChanged>(OnUIVisibilityChanged);
            base.Dispose();
        }

        private void OnUIVisibilityChanged(EvUIVisilibityStateChanged ev)
        {
            // Hide events are skipped, so the group becoming hidden does not on its own trigger a
            // recheck.
            if (!ev.hidden && ev.groups.Contains(uiGroupId))
            {
                MarkChanged();
            }
        }
    }
}
