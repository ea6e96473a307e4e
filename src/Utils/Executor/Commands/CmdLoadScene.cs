/*
 * Command that starts loading a scene through SceneLoader and completes immediately, without
 * waiting for the load to finish. A second Execute does nothing.
 */
using Assets.Scripts.SceneLoading;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdLoadScene : ICommand
    {
        private readonly SceneName sceneName;

        public CmdLoadScene(SceneName sceneName)
        {
            this.sceneName = sceneName;
        }

        public void Execute(Executor executor)
        {
            if (Completed)
            {
                return;
            }

            // Set before loading begins, so a re-entrant Execute returns early.
            Completed = true;
            SceneLoader.StartLoadScene(sceneName);
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
}
