/*
 * Command that opens a window by ID, initialises the window's T1 component with the T2 context,
 * and completes when that window is destroyed. A flow using it waits until the window is gone. If
 * SyncOpenWindow returns no live window, it completes at once.
 */
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdShowWindow<T1, T2> : ICommand 
        where T1 : IWindowContext<T2>
        where T2 : struct
    {
        readonly WindowID id;
        readonly T2 context;

        private Executor executorOrNull;
        private Window windowOrNull;

        public CmdShowWindow(WindowID id, T2 context)
        {
            this.id = id;
            this.context = context;
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            var window = EventManager.SyncBroadcast(new SyncOpenWindow(id)).window;
            if (window)
            {
                EventManager.Subscribe<EvWindowDestroyed>(OnWindowDestroyed);
                // The opened window must carry a T1 component for Init to receive the context.
                window.GetComponent<T1>().Init(context);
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
            // Only the destroy event for this command's own window ends it, and the handler then
            // unsubscribes itself. Dispose's unsubscribe covers the case where the handler never
            // fired.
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
