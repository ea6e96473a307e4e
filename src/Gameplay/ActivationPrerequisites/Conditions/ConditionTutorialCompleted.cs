/*
 * Caches whether the tutorial is completed. The value is seeded synchronously in the constructor,
 * then overwritten by each tutorial promotion event, so it turns false again if an event reports
 * false.
 */
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionTutorialCompleted : ConditionBase
    {
        private bool completed;

        public ConditionTutorialCompleted()
        {
            EventManager.Subscribe<EvTutorialPromoted>(OnTutorialCompleted);
            // Without this seed the condition would read false until the first promotion event.
            completed = EventManager.SyncBroadcast(new SyncTutorialCompleted()).tutorialCompleted;
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTutorialPromoted>(OnTutorialCompleted);
            base.Dispose();
        }

        private void OnTutorialCompleted(EvTutorialPromoted ev)
        {
            completed = ev.tutorialCompleted;
            MarkChanged();
        }

        public override bool Completed => completed;
    }
}
