/*
 * Command that starts the Daltavik SDK and completes once four startup results have each arrived: game
 * config, private game state, player data and Daltavik game data. Each error handler counts as an
 * arrival, so a failed fetch still lets startup continue. Handlers are attached before Initialize,
 * and Dispose detaches them. Once all four flags are set, it broadcasts an EvSetupFlag for
 * DaltavikSDKInitialized and notifies the executor.
 */
using Assets.Scripts.Utils.Diagnostics;
using DaltavikGames.Unity;
using DaltavikGames.Unity.Base.SDK;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdInitDaltavikSDK : ICommand
    {
        private Executor executorOrNull;

        /// <summary>
        /// One flag per startup result. Completed is true only when all four are set.
        /// </summary>
        private bool gameConfigUpdated;
        private bool playerDataUpdated;
        private bool gameStateUpdated;
        private bool daltavikGameDataUpdated;

        /// <summary>
        /// Access value that marks the game state this command waits for.
        /// </summary>
        private const string gameStateAccess = "private";
        
        public CmdInitDaltavikSDK()
        {
            
        }

        public void Execute(Executor executor)
        {
            LogUtils.LogTracePurple("CmdInitDaltavikSdk.Execute");
            
            executorOrNull = executor;
            
            // Requires a Daltavik object already present in the scene, whose GameObject is then
            // renamed.
            var daltavikInstance = UnityEngine.Object.FindObjectOfType<Daltavik>();
            daltavikInstance.name = "DaltavikSDK";
            
            Daltavik.Instance.OnConfigUpdated += OnConfigUpdated;
            Daltavik.Instance.OnConfigError += OnConfigError;
            
            Daltavik.Instance.OnGameStateUpdated += OnGameStateUpdated;
            Daltavik.Instance.OnGameStateError += OnGameStateError;
            
            Daltavik.Instance.OnPlayerDataAvailable += OnPlayerDataAvaialable;
            Daltavik.Instance.OnPlayerDataError += OnPlayerDataError;
            
            Daltavik.Instance.OnDaltavikGameDataAvailable += OnDaltavikGameDataAvailable;
            Daltavik.Instance.OnDaltavikGameDataError += OnDaltavikGameDataError;
            
            Daltavik.MonoInstance.Initialize();

            // Checks once after Initialize, which covers results that arrived during that call.
            ValidateCompleteon();
        }

        private void OnDaltavikGameDataAvailable()
        {
            daltavikGameDataUpdated = true;
            
            LogUtils.LogTracePurple("CmdInitDaltavikSDK.OnDaltavikGameDataAvailable");
            
            ValidateCompleteon();
        }

        private void OnDaltavikGameDataError(DaltavikErrorMessage errorMessage)
        {
            LogUtils.LogError("CmdInitDaltavikSDK.OnDaltavikGameDataError");
            
            // The error reuses the success handler, so the matching flag is still set.
            OnDaltavikGameDataAvailable();
        }

        private void OnConfigUpdated()
        {
            gameConfigUpdated = true;
            
            LogUtils.LogTracePurple("CmdInitDaltavikSDK.OnConfigUpdated");
            
            ValidateCompleteon();
        }

        private void OnConfigError(DaltavikErrorMessage errorMessage)
        {
            LogUtils.LogError("CmdInitDaltavikSDK.OnConfigError");
            OnConfigUpdated();
        }

        /// <summary>
        /// Only the private game state counts. Updates with any other access value are ignored.
        /// </summary>
        private void OnGameStateUpdated(string access)
        {
            if (access == gameStateAccess)
            {
                gameStateUpdated = true;
                
                LogUtils.LogTracePurple("CmdInitDaltavikSDK.OnGameStateUpdated");
                
                ValidateCompleteon();
            }
        }

        private void OnGameStateError(DaltavikErrorMessage errorMessage)
        {
            LogUtils.LogError("CmdInitDaltavikSdk.OnGameStateError");
            
            // Passes the private access value, so the error is recorded as the game state result.
            OnGameStateUpdated(gameStateAccess);
        }

        private void OnPlayerDataAvaialable()
        {
            playerDataUpdated = true;
            LogUtils.LogTracePurple("CmdInitDaltavikSDK.OnPlayerDataAvaialable");
            ValidateCompleteon();
        }

        private void OnPlayerDataError(DaltavikErrorMessage errorMessage)
        {
            // Player data errors are not logged. They count as data being available.
            OnPlayerDataAvaialable();
        }
        
        private void ValidateCompleteon()
        {
            if (Completed && !ReferenceEquals(executorOrNull, null))
            {
                EventManager.Broadcast(new EvSetupFlag(GameFlag.DaltavikSDKInitialized, true));
                LogUtils.LogInfo("CmdInitDaltavikSDK.DaltavikSDKInitialized");
                
                executorOrNull.ValidateCompletion();
            }
        }

        public bool Completed => gameConfigUpdated && gameStateUpdated 
            && playerDataUpdated && daltavikGameDataUpdated;

        public void Dispose()
        {
            // Detaching the same handlers stops them firing on this command after it is disposed.
            Daltavik.Instance.OnConfigUpdated -= OnConfigUpdated;
            Daltavik.Instance.OnConfigError -= OnConfigError;
            
            Daltavik.Instance.OnGameStateUpdated -= OnGameStateUpdated;
            Daltavik.Instance.OnGameStateError -= OnGameStateError;
            
            Daltavik.Instance.OnPlayerDataAvailable -= OnPlayerDataAvaialable;
            Daltavik.Instance.OnPlayerDataError -= OnPlayerDataError;
            
            Daltavik.Instance.OnDaltavikGameDataAvailable -= OnDaltavikGameDataAvailable;
            Daltavik.Instance.OnDaltavikGameDataError -= OnDaltavikGameDataError;
        }
    }
}
