/*
 * Shows the current level's goal and number, and pauses the game timer while the window is
 * enabled.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;

namespace Assets.Scripts.UI.Windows.Pause
{
    public class PauseWindow : Window
    {
        public UnityEventString levelGoal;
        public UnityEventObjectsArray levelGoalArgs;
        public UnityEventObjectsArray levelTitle;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Broadcast(new EvToggleGameTimer(false));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Broadcast(new EvToggleGameTimer(true));
        }

        protected override void Start()
        {
            base.Start();

            var currentLevel = EventManager.SyncBroadcast(new SyncCurrentLevel());
            // The goal text and its argument, the first-star score, come from a query keyed by the
            // current level's index.
            var levelGoalSync = EventManager.SyncBroadcast(new SyncLevelGoal(currentLevel.levelId.Index));
            levelGoal.Invoke(levelGoalSync.levelGoal);
            levelGoalArgs.Invoke(new object[] { levelGoalSync.scoreForFirstStar });

            var levelInCase = EventManager.SyncBroadcast(new SyncLevelIndexInCase(currentLevel.levelId)).levelIndexInCase;
            // The index within the case starts at zero, so index 0 is shown as level 1.
            levelTitle.Invoke(new object[] { levelInCase + 1 });
        }
    }
}
