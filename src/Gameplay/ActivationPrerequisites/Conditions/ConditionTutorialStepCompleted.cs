/*
 * Holds once the current tutorial step index, queried synchronously on each read, is beyond the
 * given step; every tutorial promotion marks it changed.
 */
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionTutorialStepCompleted : ConditionBase
    {
        private readonly int stepIndex;

        public ConditionTutorialStepCompleted(int stepIndex)
        {
            this.stepIndex = stepIndex;
            EventManager.Subscribe<EvTutorialPromoted>(OnTutorialPromoted);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTutorialPromoted>(OnTutorialPromoted);
            base.Dispose();
        }

        private void OnTutorialPromoted(EvTutorialPromoted ev)
        {
            MarkChanged();
        }

        public override bool Completed
        {
            get
            {
                // The test is strictly greater: with stepIndex 3, current step 3 gives false and
                // step 4 gives true, meaning step 3 has been left.
                return EventManager.SyncBroadcast(new SyncTutorialStep()).stepIndex > stepIndex;
            }
        }
    }
}
