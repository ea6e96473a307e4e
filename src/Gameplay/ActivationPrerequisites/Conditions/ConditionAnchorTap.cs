/*
 * Becomes completed, and stays completed, once a tutorial anchor tap event arrives for any of the
 * given anchor ids. It subscribes in its constructor, so it listens from creation until Dispose.
 * It signals MarkChanged only on a matching tap.
 */
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionAnchorTap : ConditionBase
    {
        TutorialAnchorId[] ids;

        bool completed = false;
        public ConditionAnchorTap(TutorialAnchorId[] ids)
        {
            this.ids = ids;
            EventManager.Subscribe<EvTutorialAnchorTap>(OnTutorialAnchorTap);
        }

        public override bool Completed
        {
            get
            {
                return this.completed;
            }
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvTutorialAnchorTap>(OnTutorialAnchorTap);
            base.Dispose();
        }

        private void OnTutorialAnchorTap(EvTutorialAnchorTap ev)
        {
            Debug.Log("OnTutorial tap " + ev.id);
            // Contains is the LINQ search over the array. Taps on ids outside the list are
            // ignored, and each repeated matching tap signals a change again.
            if(ids.Contains(ev.id)) {
                completed = true;
                MarkChanged();
            }
        }
    }
}
