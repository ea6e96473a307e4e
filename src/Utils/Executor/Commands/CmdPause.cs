/*
 * Command that waits a fixed number of milliseconds on a UnityLogic Timer and then completes.
 * Disposing it before the timer fires disposes the timer too.
 */
using JetBrains.Annotations;

namespace Assets.Scripts.Utils.Executor.Commands
{
    using UnityEngine.Events;
    using Timers;
    
    public class CmdPause : ICommand
    {
        private readonly int durationInMs;

        [CanBeNull] private Executor executor;
        [CanBeNull] private Timer timer;
    
        public CmdPause(int durationInMs)
        {
            this.durationInMs = durationInMs;
        }
        
        public void Execute(Executor executor)
        {
            this.executor = executor;
            
            timer = new Timer(TimerType.UnityLogic, durationInMs, MarkComplete);
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
            if (ReferenceEquals(timer, null))
            {
                return;
            }

            timer.Dispose();
            // Nulling the timer makes a repeated Dispose return early.
            timer = null;
        }

        private void MarkComplete()
        {
            Completed = true;

            if (!ReferenceEquals(executor, null))
            {
                executor.ValidateCompletion();
                // The executor reference is dropped after notifying, so a second timer callback
                // does not notify again.
                executor = null;
            }
        }
    }
}
