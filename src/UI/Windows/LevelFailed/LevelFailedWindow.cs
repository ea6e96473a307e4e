/*
 * Level-failed window. Init stores the level id. Start shows the 1-based level number within its
 * case plus the level's goal and first-star score. Restarting spends one life through the helper.
 * Exiting requests a silent switch back to the location.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.BuyPowerUp;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.LevelFailed
{
    public class LevelFailedWindow : Window, IWindowContext<ElementId>
    {        
        public UnityEventObjectsArray titleArgs;
        public UnityEventString levelGoal;
        public UnityEventObjectsArray levelGoalArgs;

        private ElementId levelId;

        private readonly ConsumableHelper consumableHelper = new ConsumableHelper(false);

        public void Init(ElementId levelId)
        {
            this.levelId = levelId;
        }

        protected override void Start()
        {
            base.Start();
            var levelIndexInCase = EventManager.SyncBroadcast(new SyncLevelIndexInCase(levelId)).levelIndexInCase;
            // The index is zero-based, so index 0 is shown as 1.
            titleArgs.Invoke(levelIndexInCase + 1);

            var goal = EventManager.SyncBroadcast(new SyncLevelGoal(levelId.Index));
            levelGoal.Invoke(goal.levelGoal);
            levelGoalArgs.Invoke(goal.scoreForFirstStar);
        }

        public void RestartLevel()
        {
            // Closing the window and broadcasting the restart happen only inside the callback
            // passed to the helper, not directly on click.
            consumableHelper.SpendConsumable
            (
                ConsumableType.Life,
                1,
                true,
                PlayerDataUpdateReason.LevelComplete,
                PlayerDataUpdateLocation.FailedScreen,
                () =>
                {
                    Close();
                    EventManager.Broadcast(new EvRestartLevel());
                }
            );
        }

        public void ExitToLocation()
        {
            EventManager.Broadcast(new EvSwitchToLocationSilently());
        }
    }
}
