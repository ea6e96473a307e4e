/*
 * Ends a classic level when the field reports it is empty, by reporting the goal reached through
 * ScheduleComplete.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Classic
{
    public class ClassicMechanicController : MechanicControllerBase
    {
        protected override void Start()
        {
            base.Start();
            // Subscribed after base.Start and released in OnDestroy.
            EventManager.Subscribe<EvFieldIsEmpty>(CheckLevelCompletion);
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe<EvFieldIsEmpty>(CheckLevelCompletion);
        }

        void CheckLevelCompletion(EvFieldIsEmpty ev)
        {
            ScheduleComplete();
        }
    }
}
