/*
 * Goal window shown either before a level or after it ends. Init stores the context and Start
 * applies it, so Init must run before Start.
 */
using Assets.Scripts.Utils;

namespace Assets.Scripts.UI.Windows.Goal
{
    /// <summary>
    /// The context the window needs: which level, and whether it is shown pre-level or after a
    /// failure.
    /// </summary>
    public struct GoalNotificationInfo
    {
        public ElementId levelId;
        public bool preLevel;
        public bool failed;

        public GoalNotificationInfo(ElementId levelId, bool preLevel, bool failed)
        {
            this.levelId = levelId;
            this.preLevel = preLevel;
            this.failed = failed;
        }
    }

    public class GoalNotification : Window, IWindowContext<GoalNotificationInfo>
    {
        public UnityEventBool IsPreLevel;
        public UnityEventBool levelIsFailed;
        public UnityEventBool levelIsComplete;

        public UnityEventString levelGoal;
        public UnityEventObjectsArray levelGoalArgs;

        private GoalNotificationInfo info;

        public void Init(GoalNotificationInfo info)
        {
            this.info = info;
        }

        protected override void Start()
        {
            base.Start();
            IsPreLevel.Invoke(info.preLevel);
            // The three flags are mutually exclusive. preLevel wins; otherwise failed decides. For
            // example, preLevel false and failed true sets only levelIsFailed.
            levelIsComplete.Invoke(!info.preLevel && !info.failed);
            levelIsFailed.Invoke(!info.preLevel && info.failed);

            // The goal is looked up by the level's Index.
            var goal = EventManager.SyncBroadcast(new SyncLevelGoal(info.levelId.Index));
            levelGoal.Invoke(goal.levelGoal);
            levelGoalArgs.Invoke(goal.scoreForFirstStar);
        }
    }
}
