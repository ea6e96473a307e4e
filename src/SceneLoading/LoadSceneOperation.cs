/*
 * Loads a scene in the background and shows a smoothed progress value. The scene is activated only
 * once the shown progress has caught up with the real load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.SceneLoading
{
    public class LoadSceneOperation : LoadingAsyncOperation
    {
        const float VISUAL_STEP_PER_FRAME = 0.03f;
        const float MAX_PROGRESS_ASYNC_LOAD = 0.9f;
        float visualProgress;
        bool isDone;

        private LoadSceneOperation(AsyncOperation operation) : base(operation)
        {
            // While activation is held back, Unity stops progress at 0.9, which is why Update
            // divides by MAX_PROGRESS_ASYNC_LOAD.
            Operation.allowSceneActivation = false;
        }

        public static LoadSceneOperation Create(SceneName sceneName)
        {
            return new LoadSceneOperation(SceneManager.LoadSceneAsync((sceneName).ToString()));
        }

        public override bool Update()
        {
            // For example, a real value of 0.45 gives 0.5. visualProgress then grows by 0.03 per
            // call until it is at least 0.5, which takes 17 steps and ends at 0.51.
            float progress = Operation.progress / MAX_PROGRESS_ASYNC_LOAD; // normalize progress
            if (visualProgress < progress)
            {
                visualProgress += VISUAL_STEP_PER_FRAME;
                return true;
            }

            // Reached only when the shown value has caught up and loading has hit 0.9. Returns
            // true on the call that allows activation.
            if (progress >= 1.0f && !isDone)
            {
                Operation.allowSceneActivation = true;
                isDone = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True from the moment activation is allowed, not when the scene becomes active.
        /// </summary>
        public override bool IsDone()
        {
            return isDone;
        }

        public override float Progress()
        {
            return visualProgress;
        }
    }
}
