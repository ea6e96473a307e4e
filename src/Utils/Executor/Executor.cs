/*
 * Runs queued commands strictly one at a time. Adding a command starts it at once if nothing is
 * running. A running command calls ValidateCompletion when it finishes, which disposes it and
 * starts the next one. A command that completes inside its own Execute advances the queue
 * re-entrantly.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts.Utils.Executor
{
	public class Executor
	{
		private readonly Queue<ICommand> commands = new Queue<ICommand>();

		private readonly string debugName;

		private ICommand currentCommandOrNull;

		public Executor(string debugName)
		{
			this.debugName = debugName;
		}

		public void AddCommand(ICommand command)
		{
			commands.Enqueue(command);
			TryExecuteNextCommand();
		}

		public void Dispose()
		{
			foreach(var command in commands)
			{
				command.Dispose();
			}
			if (currentCommandOrNull != null)
			{
				currentCommandOrNull.Dispose();
				currentCommandOrNull = null;
			}
			commands.Clear();
		}

		public bool IsEmpty
		{
			get
			{
				return (currentCommandOrNull == null) && (commands.Count == 0);
			}
		}

		internal void ValidateCompletion()
		{
			// Any caller may trigger this, so Completed is checked; an unfinished current command
			// is left running and nothing new starts.
			if (currentCommandOrNull != null && currentCommandOrNull.Completed)
			{
				currentCommandOrNull.Dispose();
				currentCommandOrNull = null;
			}
			TryExecuteNextCommand();
		}

		private void TryExecuteNextCommand()
		{
			if (currentCommandOrNull == null && commands.Count > 0)
			{
				currentCommandOrNull = commands.Dequeue();
				currentCommandOrNull.Execute(this);
			}
		}
	}
}
