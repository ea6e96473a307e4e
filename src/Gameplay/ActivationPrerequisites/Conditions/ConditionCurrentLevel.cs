/*
 * Tracks whether the level with the given id is the one being played now. It seeds its state from
 * a SyncCurrentActiveLevel query at construction. It becomes true when a level with this id
 * starts. It becomes false when any level with another id starts or when any level completes.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionCurrentLevel : ConditionBase
    {
        ElementId id;

        bool completed = false;

        public ConditionCurrentLevel(ElementId id)
        {
            this.id = id;
            EventManager.Subscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Subscribe<EvLevelCompleted>(OnLevelCompleted);
            SyncCurrentActiveLevel sync = EventManager.SyncBroadcast(new SyncCurrentActiveLevel());
            // Both sync.success and a matching id are required. The match uses ElementId's ==
            // operator, including its chapter begin and end rule.
            completed = sync.success && sync.id == id;
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvLevelStarted>(OnLevelStarted);
            EventManager.Unsubscribe<EvLevelCompleted>(OnLevelCompleted);
            base.Dispose();
        }

        private void OnLevelStarted(EvLevelStarted ev)
        {
            completed = (ev.id == id);
            MarkChanged();
        }

        private void OnLevelCompleted(EvLevelCompleted ev)
        {
            // Any level completion clears the state, including completion of a different level.
            completed = false;
            MarkChanged();
        }

        public override bool Completed
        {
            get
            {
                return completed;
            }
        }
    }
}
