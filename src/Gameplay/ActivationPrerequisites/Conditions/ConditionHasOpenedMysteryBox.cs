/*
 * Reports whether any mystery box has been opened by asking the box owner synchronously through
 * the event manager each time Completed is read. Each EvMysteryBoxChanged event only flags the
 * condition as changed, so its owner re-reads the result.
 */
using System.Linq;
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionHasOpenedMysteryBox : ConditionBase
    {
        public ConditionHasOpenedMysteryBox()
        {
            EventManager.Subscribe<EvMysteryBoxChanged>(OnMyseryBoxChanged);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvMysteryBoxChanged>(OnMyseryBoxChanged);
            base.Dispose();
        }

        private void OnMyseryBoxChanged(EvMysteryBoxChanged ev)
        {
            MarkChanged();
        }

        public override bool Completed
        {
            get
            {
                var sync = EventManager.SyncBroadcast<SyncMysteryBox>(new SyncMysteryBox());
                // An empty box list yields false, since Any finds no opened entry.
                return sync.boxes.Any(x => x.Opened);
            }
        }
    }
}
