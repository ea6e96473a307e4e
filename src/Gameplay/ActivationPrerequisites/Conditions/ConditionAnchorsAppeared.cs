/*
 * Is completed while every listed tutorial anchor reports triggered through a SyncTutorialAnchor
 * query. Nothing is cached. Any anchor change event only signals MarkChanged, and the answer is
 * recomputed on each read of Completed.
 */
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Utils;
using UnityEngine.Events;
using System.Linq;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionAnchorsAppeared : ConditionBase
    {
        TutorialAnchorId[] ids;

        public ConditionAnchorsAppeared(TutorialAnchorId[] ids)
        {
            this.ids = ids;
            EventManager.Subscribe<EvTutorialAnchorChanged>(OnTutorialAnchorChanged);
        }

        public override bool Completed
        {
            get
            {
                // An empty id array counts as completed, because All is true when there are no
                // elements.
                return ids.All(x => EventManager.SyncBroadcast(new SyncTutorialAnchor(x)).triggered);
            }
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTutorialAnchorChanged>(OnTutorialAnchorChanged);
            base.Dispose();
        }

        private void OnTutorialAnchorChanged(EvTutorialAnchorChanged ev)
        {
            MarkChanged();
        }
    }
}
