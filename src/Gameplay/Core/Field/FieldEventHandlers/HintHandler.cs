/*
 * Runs the hint power-up. On request it marks two available tiles of the same TypeId with Hint,
 * preferring tiles not used by the previous hint, and keeps them marked until the next
 * EvTilesMatched. active records whether a hint is showing; it decides whether unsubscribing must
 * drop the match listener and sets the cooldown reported to SyncPowerUpCooldown queries.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public class SyncHint
    {
        public bool executed;
    }

    [PublicAPI]
    public class HintHandler : FieldEventHandler<SyncHint>
    {
        private bool active;
        /// <summary>
        /// Tiles marked by the latest hint, excluded from the next choice so repeated hints vary.
        /// </summary>
        private List<Tile> lastUsedForHintsTiles = new List<Tile>();

        public override void SubscribeToEvents(Field field)
        {
            base.SubscribeToEvents(field);

            EventManager.Subscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);
            
            active = false;
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            if (active)
            {
                EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            }

            EventManager.Unsubscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);
        }

        protected override void OnEvent(SyncHint ev)
        {
            var allAvailableTiles = field.GetAvailableTiles().ToArray();
            var availableTiles = allAvailableTiles.Where(t => !lastUsedForHintsTiles.Contains(t)).ToArray();

                // Only groups of two or more can form a pair; shuffling the groups and then the
                // chosen group picks a random pair.
                var groupedAvailableTiles = availableTiles
                .GroupBy(t => t.TypeId)
                .Where(x => x.Count() >= 2)
                .Shuffle().ToArray();

            // If no new pair exists, the previous hint is reused while all its tiles are still
            // available. With A1, A2 and B1 available and A1, A2 last hinted, the hint repeats A1
            // and A2; if A1 is gone the list is cleared and executed is false.
            if (groupedAvailableTiles.Any())
            {
                lastUsedForHintsTiles = groupedAvailableTiles.First().Shuffle().Take(2).ToList();
            }
            else if (!lastUsedForHintsTiles.All(x => allAvailableTiles.Contains(x)))
            {
                lastUsedForHintsTiles.Clear();
            }

            ev.executed = lastUsedForHintsTiles.Any();

            if (ev.executed)
            {
                active = true;

                lastUsedForHintsTiles.ForEach(t => t.Hint = true);

                EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
                EventManager.Broadcast(new EvPowerUpCooldownStart(ConsumableType.Hint));
            }
        }

        private void OnTilesMatched(EvTilesMatched ev)
        {
            lastUsedForHintsTiles.ForEach(t =>
            {
                // Entries that test false, such as tiles already destroyed, are skipped.
                if (t)
                {
                    t.Hint = false;
                }
            });

            EventManager.Broadcast(new EvPowerUpCooldownComplete(ConsumableType.Hint));
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            active = false;
        }

        private void OnSyncPowerUpCooldown(SyncPowerUpCooldown ev)
        {
            if (ev.powerUpType == ConsumableType.Hint)
            {
                ev.cooldown = active;
                ev.progress = active ? 1f : 0f;
            }
        }
    }
}
