/*
 * Command that asks the platform service to refresh packages and promotions, waits a fixed pause,
 * then marks itself complete. Execute queues these three steps on the command's own executor. It
 * keeps the calling executor so MarkComplete can ask it to recheck completion.
 */
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;

namespace Assets.Scripts.UI.Windows.InAppShop
{
    public class CmdUpdatePackages : ICommand
    {
        private Executor executorOrNull;
        private readonly Executor ownExecutor = new Executor("CmdUpdatePackages");

        public bool Completed { get; private set; }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            ownExecutor.AddCommand(new CmdInvokeUnityAction(DaltavikGames.Unity.Daltavik.Instance.UpdatePackagesAndPromotions));
            // Completed is set after this fixed pause regardless of what the refresh returned.
            ownExecutor.AddCommand(new CmdPause(3000));
            ownExecutor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
        }

        public void Dispose()
        {
            ownExecutor.Dispose();
            // With the caller reference cleared, a later MarkComplete only sets Completed and
            // notifies no one.
            executorOrNull = null;
        }

        private void MarkComplete()
        {
            Completed = true;
            if (executorOrNull != null)
            {
                executorOrNull.ValidateCompletion();
            }
        }
    }
}
