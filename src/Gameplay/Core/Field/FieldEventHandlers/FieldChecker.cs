/*
 * Decides, each time field choreography mode is switched off, whether the field is cleared or
 * stuck, and broadcasts the matching event. AllowCheck is set true on subscribing. It turns false
 * once the level goal is reached or the empty-field event is sent, and no further checks run until
 * the next subscribe.
 */
using System.Linq;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    [UsedImplicitly]
    public class FieldChecker : FieldEventHandler<EvModeChanged>
    {
        public bool AllowCheck { get; set; }

        public override void SubscribeToEvents(Core.Field.Field field)
        {
            base.SubscribeToEvents(field);

            AllowCheck = true;

            EventManager.Subscribe<EvLevelGoalReached>(OnLevelGoalReached);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            EventManager.Unsubscribe<EvLevelGoalReached>(OnLevelGoalReached);
        }

        protected override void OnEvent(EvModeChanged ev)
        {
            // Only the switch-off of choreography mode triggers a check; switching it on is
            // ignored.
            if (ev.mode == Mode.FieldChoreograpyPlaying && !ev.enabled)
            {
                CheckFieldStatus();
            }
        }

        private void OnLevelGoalReached(EvLevelGoalReached ev)
        {
            AllowCheck = false;
        }

        private void CheckFieldStatus()
        {
            if (AllowCheck)
            {
                if (field.Tiles.Count == 0)
                {
                    AllowCheck = false;
                    EventManager.Broadcast(new EvFieldIsEmpty());
                }
                else
                {
                    var availableTiles = field.GetAvailableTiles().ToArray();
                    // Fewer than two available tiles cannot form a pair, so lightning is offered.
                    // Otherwise shuffle is offered when every TypeId appears once: types A, B, C
                    // give Shuffle, while A, A, B give no event.
                    if (availableTiles.Length < 2)
                    {
                        EventManager.Broadcast(new EvNoMoves(ConsumableType.Lightning));
                    }
                    else if (availableTiles.GroupBy(t => t.TypeId).All(x => x.Count() < 2))
                    {
                        EventManager.Broadcast(new EvNoMoves(ConsumableType.Shuffle));
                    }
                }
            }
        }
    }
}
