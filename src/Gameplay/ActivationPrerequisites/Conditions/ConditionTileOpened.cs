/*
 * Holds when every anchored tile in ids exists and is not blocked, with each tile looked up
 * synchronously by its anchor on every read. Only anchor state events for one of those ids mark
 * the condition changed.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionTileOpened : ConditionBase
    {
        private readonly TutorialAnchorId[] ids;
        private bool completed;

        public ConditionTileOpened(TutorialAnchorId[] ids)
        {
            this.ids = ids;
            EventManager.Subscribe<EvTileAnchorStateChanged>(OnTileOpened);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTileAnchorStateChanged>(OnTileOpened);
            base.Dispose();
        }

        public override bool Completed
        {
            get
            {
                // All over an empty array returns true, and a single missing tile makes the whole
                // check false.
                return ids.All(id =>
                {
                    var sync = EventManager.SyncBroadcast(new SyncTileWithAnchor(id));
                    return sync.tile != null && !sync.tile.Blocked;
                });
            }
        }

        private void OnTileOpened(EvTileAnchorStateChanged ev)
        {
            // Events for anchors outside ids are ignored.
            if (ids.Contains(ev.id))
            {
                MarkChanged();
            }
        }
    }
}
