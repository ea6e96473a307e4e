/*
 * Command that asks for every window to close and completes when the window queue reports empty.
 * It reads the current state with a SyncWindowsQueueState query, then follows
 * EvWindowsQueueStateChanged events until Dispose unsubscribes.
 */
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdCloseAllWindows : ICommand
    {
        private Executor executorOrNull;

        public void Execute(Executor executor)
        {
            // Subscribing before the close request means no queue-change event raised by that
            // request is missed.
            EventManager.Subscribe<EvWindowsQueueStateChanged>(OnWindowsQueueStateChanged);
            
            executorOrNull = executor;
            Completed = (EventManager.SyncBroadcast(new SyncWindowsQueueState())).isEmpty;

            // If the queue is already empty, completion is reported before the close broadcast.
            if (Completed)
            {
                executorOrNull.ValidateCompletion();   
            }
            
            EventManager.Broadcast(new EvCloseAllWindows());
        }

        private void OnWindowsQueueStateChanged(EvWindowsQueueStateChanged ev)
        {
            Completed = ev.isEmpty;

            if (!ReferenceEquals(executorOrNull, null))
            {
                executorOrNull.ValidateCompletion();
            }
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
            EventManager.Unsubscribe<EvWindowsQueueStateChanged>(OnWindowsQueueStateChanged);
        }
    }
}
