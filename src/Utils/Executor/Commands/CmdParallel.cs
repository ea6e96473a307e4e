/*
 * Command that starts all its child commands at once with the same executor. It counts as complete
 * only when every child reports Completed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdParallel : ICommand
    {
        public readonly List<ICommand> commands = new List<ICommand>();

        public void AddCommand(ICommand cmd)
        {
            commands.Add(cmd);
        }

        public void Execute(Executor executor)
        {
            for (int i = 0; i < commands.Count; ++i)
            {
                commands[i].Execute(executor);
            }

            // An empty group is complete, because All over no items is true. The executor is
            // notified here, since no child will do it.
            if (commands.Count == 0)
            {
                executor.ValidateCompletion();
            }
        }

        public bool Completed => commands.All(x => x.Completed);

        public void Dispose()
        {
            foreach (var command in commands)
            {
                command.Dispose();
            }

            commands.Clear();
        }
    }
}
