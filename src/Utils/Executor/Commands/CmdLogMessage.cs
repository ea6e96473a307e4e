/*
 * Command that writes its message with LogUtils.LogTracePurple and completes at once, marking the
 * point a flow has reached.
 */
using Assets.Scripts.Utils.Diagnostics;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdLogMessage : ICommand
    {
        private readonly string msg;
        public CmdLogMessage(string msg)
        {
            this.msg = msg;
        }
        
        public void Execute(Executor executor)
        {
            LogUtils.LogTracePurple(msg);
            Completed = true;
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
