/*
 * Runs a unit of work through an executor, which polls Completed, then disposes.
 */
namespace Assets.Scripts.Utils.Executor.Commands
{
    public interface ICommand
    {
        void Execute(Executor executor);

        bool Completed { get; }

        void Dispose();
    }
}
