/*
 * Latches to true the first time a window with the given id opens after construction. A window
 * already open at construction does not count, and nothing resets the flag.
 */
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionWindowOpened : ConditionBase
    {
        private readonly WindowID id;
        private bool completed;

        public ConditionWindowOpened(WindowID id)
        {
            this.id = id;
            EventManager.Subscribe<EvWindowOpened>(OnWindowOpened);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvWindowOpened>(OnWindowOpened);
            base.Dispose();
        }

        private void OnWindowOpened(EvWindowOpened ev)
        {
            // Openings of other windows are ignored.
            if (ev.id == id)
            {
                completed = true;
                MarkChanged();
            }
        }

        public override bool Completed => completed;
    }
}
