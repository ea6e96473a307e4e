/*
 * Reflects whether one cheat is currently active by querying SyncCheatState on every read of
 * Completed. Any cheat change event signals a change, whichever cheat it concerns, so listeners
 * re-read the state.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.Cheats;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionCheatEnabled : ConditionBase
    {
        CheatId id;

        public ConditionCheatEnabled(CheatId id)
        {
            this.id = id;
            EventManager.Subscribe<EvCheatsChanged>(OnCheatsChanged);
        }

        public override void Dispose()
        {
            EventManager.Unsubscribe<EvCheatsChanged>(OnCheatsChanged);
            base.Dispose();
        }

        private void OnCheatsChanged(EvCheatsChanged ev)
        {
            MarkChanged();
        }

        public override bool Completed
        {
            get
            {
                // Not latched: the value turns false again when the cheat is turned off.
                return EventManager.SyncBroadcast(new SyncCheatState(id)).active;
            }
        }
    }
}
