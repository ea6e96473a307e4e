/*
 * Command that hands its children, in order, to a private Executor. It completes when a marker
 * action, added after the last child, is reached. Children are handed over only when Execute runs,
 * so AddCommand calls must come before it.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utils.Executor.Commands
{
    using UnityEngine.Events;

    public class CmdSequence : ICommand
    {
        public readonly List<ICommand> commands = new List<ICommand>();
        private readonly Executor executorInternal = new Executor(nameof(CmdSequence));

        private Executor executorOrNull;

        public void AddCommand(ICommand cmd)
        {
            commands.Add(cmd);
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            
            foreach (var command in commands)
            {
                executorInternal.AddCommand(command);
            }

            // The marker is added after all the children, so it reports completion to the outer
            // executor only when it is reached after them.
            executorInternal.AddCommand(new CmdInvokeUnityAction(MarkCompleted));
        }

        private void MarkCompleted()
        {
            // Guards against notifying the outer executor a second time.
            if (Completed)
            {
                return;
            }
            
            Completed = true;
            if (!ReferenceEquals(executorOrNull, null))
            {
                executorOrNull.ValidateCompletion();
            }
        }

        public bool Completed { get; private set; }
        public void Dispose()
        {
            foreach (var command in commands)
            {
                command.Dispose();
            }
            commands.Clear();
            executorInternal.Dispose();
        }
    }
}
