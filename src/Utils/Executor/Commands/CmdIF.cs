/*
 * Command that runs a wrapped command only if a condition has completed when Execute is called,
 * and then completes itself. The condition is read once and is not watched afterwards.
 */
using Assets.Scripts.Utils.Executor.Conditions;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdIF : ICommand
    {
        private readonly ICondition condition;
        private readonly ICommand cmd;
        private readonly Executor executorInternal = new Executor(nameof(CmdIF));

        private Executor executorOrNull;

        public CmdIF(ICondition condition, ICommand cmd)
        {
            this.condition = condition;
            this.cmd = cmd;
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;

            if (condition.Completed)
            {
                // The wrapped command goes on a private Executor, followed by an action that marks
                // this command complete when the private executor reaches it.
                executorInternal.AddCommand(cmd);
                executorInternal.AddCommand(new CmdInvokeUnityAction(MarkComplete));
            }
            else
            {
                // When the condition is false, the wrapped command is skipped and this command
                // completes immediately.
                MarkComplete();
            }
        }

        
        public bool Completed { get; private set; }

        public void Dispose()
        {
            executorInternal.Dispose();
            // Clearing the reference stops a late MarkComplete from notifying the outer executor.
            executorOrNull = null;
        }
        
        
        private void MarkComplete()
        {
            Completed = true;
            if (!ReferenceEquals(executorOrNull, null))
            {
                executorOrNull.ValidateCompletion();
            }
        }
    }
}
