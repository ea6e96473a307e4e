/*
 * Command that broadcasts one struct event through EventManager and completes at once. Completed
 * is set before ValidateCompletion, so the executor sees the command as done.
 */
namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdBroadcastEvent<T> : ICommand where T : struct
    {
        private readonly T ev;

        public CmdBroadcastEvent(T ev = default(T))
        {
            this.ev = ev;
        }

        public void Execute(Executor executor)
        {
            EventManager.Broadcast(ev);
            Completed = true;
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
