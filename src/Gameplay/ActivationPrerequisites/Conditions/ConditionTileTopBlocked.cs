/*
 * Holds when every anchored tile in ids exists and is overlapped from above. Each read looks up
 * the tile by its anchor, then asks whether its top is covered. Anchor state changes for those
 * ids, and any tile match, mark the condition changed.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionTileTopBlocked : ConditionBase
    {
        private readonly TutorialAnchorId[] ids;
        private bool completed;

        public ConditionTileTopBlocked(TutorialAnchorId[] ids)
        {
            this.ids = ids;
            EventManager.Subscribe<EvTileAnchorStateChanged>(OnTileStateChanged);
            EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTileAnchorStateChanged>(OnTileStateChanged);
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            base.Dispose();
        }

        public override bool Completed
        {
            get
            {
                return ids.All(id =>
                {
                    var sync = EventManager.SyncBroadcast(new SyncTileWithAnchor(id));
                    // The overlap query runs only after the null check passes, so a missing tile
                    // yields false without a second broadcast; an empty ids array yields true.
                    return sync.tile != null && EventManager.SyncBroadcast(new SyncTileTopOverlapped(sync.tile)).overlapped;
                });
            }
        }

        private void OnTilesMatched(EvTilesMatched ev)
        {
            // Every match triggers a recheck, whatever tiles it involved.
            MarkChanged();
        }

        private void OnTileStateChanged(EvTileAnchorStateChanged ev)
        {
            if (ids.Contains(ev.id))
            {
                MarkChanged();
            }
        }
    }
}
