/*
 * Command that closes one window by ID and completes when that window is destroyed.
 * SyncCloseWindow returns the window being closed. If it returns none, the command completes at
 * once; otherwise it waits for the EvWindowDestroyed event that names the same window.
 */
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdCloseWindow : ICommand
    {
        readonly WindowID id;

        private Executor executorOrNull;
        private Window windowOrNull;

        public CmdCloseWindow(WindowID id)
        {
            this.id = id;
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            var window = EventManager.SyncBroadcast(new SyncCloseWindow(id)).window;
            // Unity's bool conversion treats a destroyed object as false, not only a null one.
            if (window)
            {
                EventManager.Subscribe<EvWindowDestroyed>(OnWindowDestroyed);
                windowOrNull = window;
            }
            else
            {
                Completed = true;
                executor.ValidateCompletion();
            }
        }

        private void OnWindowDestroyed(EvWindowDestroyed ev)
        {
            // Destroy events for other windows are ignored by comparing against the stored
            // reference.
            if (!ReferenceEquals(executorOrNull, null) && ev.window == windowOrNull)
            {
                EventManager.Unsubscribe<EvWindowDestroyed>(OnWindowDestroyed);

                Completed = true;

                executorOrNull.ValidateCompletion();
            }
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
            EventManager.Unsubscribe<EvWindowDestroyed>(OnWindowDestroyed);
        }
    }
}
