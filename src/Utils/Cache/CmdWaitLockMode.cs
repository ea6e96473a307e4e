/*
 * A command that completes once a given Mode reaches the wanted enabled state. Execute remembers
 * the executor, subscribes to EvModeChanged and then reads the current state with SyncModeState.
 * If that state already matches, the command completes at once; otherwise a later matching change
 * completes it. Dispose unsubscribes and drops the executor, so no further notifications reach it.
 */
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;


namespace Assets.Scripts.Utils.Cache
{
    public class CmdWaitLockMode : ICommand
    {
        public readonly Mode mode;
        private readonly bool enabled;

        private Executor.Executor executorOrNull;
        
        public CmdWaitLockMode(Mode mode, bool enabled)
        {
            this.mode = mode;
            this.enabled = enabled;
        }
        
        public void Execute(Executor.Executor executor)
        {
            executorOrNull = executor;
            
            EventManager.Subscribe<EvModeChanged>(OnLockChanged);
            
            var modeState = EventManager.SyncBroadcast(new SyncModeState(mode));
            
            if (modeState.enabled == enabled)
            {
                MarkComplete();
            }
        }

        public bool Completed { get; private set; }
        
        public void Dispose()
        {
            EventManager.Unsubscribe<EvModeChanged>(OnLockChanged);

            executorOrNull = null;
        }
        
        private void OnLockChanged(EvModeChanged ev)
        {
            if (ev.mode == mode && ev.enabled == enabled)
            {
                MarkComplete();
            }
        }

        private void MarkComplete()
        {
            // This can run more than once, on the initial check and on later matching events.
            // Completed simply stays true, and the executor is told again each time.
            Completed = true;
            
            if (executorOrNull != null)
            {
                executorOrNull.ValidateCompletion();
            }
        }
    }
}
