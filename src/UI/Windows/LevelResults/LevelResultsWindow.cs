/*
 * Level-complete window. Init copies the stats and level id from the completion event. Start shows
 * the score and 1-based level number and forces the screen fader hidden. OnOpened passes the star
 * count to the animator.
 */
using Assets.Scripts.AnimationState;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.Error;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.LevelResults
{
    [RequireComponent(typeof(Animator))]
    public class LevelResultsWindow : Window, IWindowContext<EvLevelCompleted>
    {
        public UnityEventString levelScore;
        public UnityEventObjectsArray titleArgs;

        private LevelStats progress;
        private ElementId levelId;

        public void Init(EvLevelCompleted ev)
        {
            progress = ev.stats;
            levelId = ev.id;
        }

        protected override void Start()
        {
            base.Start();
            levelScore.Invoke(progress.score.ToString());
            var levelIndexInCase = EventManager.SyncBroadcast(new SyncLevelIndexInCase(levelId)).levelIndexInCase;
            // The index is zero-based, so index 2 is shown as 3.
            titleArgs.Invoke(levelIndexInCase + 1);
            //make sure screen fader is invisible
            EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.ScreenFader, false, false, null, null));
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The Stars parameter is set only once the window has opened, on the animator the
            // Window base provides.
            animator.SetInteger("Stars", progress.stars);
        }
    }
}
