/*
 * Previews a level and starts it by spending one life. Init must supply the level id before Start,
 * which fills in the title, goal and star widget from that id.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.LevelStart;
using Assets.Scripts.Utils;

namespace Assets.Scripts.UI.Windows.PreLevelWindow
{
    public class PreLevelWindow : Window, IWindowContext<ElementId>
    {
        public StarsWidget starsView;
        public UnityEventObjectsArray titleArgs;
        public UnityEventString levelGoal;
        public UnityEventObjectsArray levelGoalArgs;

        private ElementId levelId;
        private readonly ConsumableHelper consumableHelper = new ConsumableHelper();

        public void Init(ElementId levelId)
        {
            this.levelId = levelId;
        }

        protected override void Start()
        {
            base.Start();
            // Zero-based position of the level within its case, which is displayed plus one.
            var levelInCase = EventManager.SyncBroadcast(new SyncLevelIndexInCase(levelId)).levelIndexInCase;

            titleArgs.Invoke(new object[] { levelInCase + 1 });

            var levelGoalSync = EventManager.SyncBroadcast(new SyncLevelGoal(levelId.Index));
            levelGoal.Invoke(levelGoalSync.levelGoal);
            levelGoalArgs.Invoke(new object[] { levelGoalSync.scoreForFirstStar });

            // The widget reads this id in its own Start to show the earned stars.
            starsView.Init(levelId);
        }

        public void StartLevel()
        {
            // Only a successful spend of one life closes the window, sets the current level and
            // switches to game mode, in that order.
            consumableHelper.SpendConsumable(ConsumableType.Life, 1, true,
                reason: PlayerDataUpdateReason.LevelComplete,
                location: PlayerDataUpdateLocation.FailedScreen,
                onSuccessCallback: () =>
                {
                    Close();
                    EventManager.Broadcast(new EvSetCurrentLevel(levelId.Index));
                    EventManager.Broadcast(new EvSwitchToGameMode());
                });
        }
    }
}
