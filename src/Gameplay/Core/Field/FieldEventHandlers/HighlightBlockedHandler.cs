/*
 * Runs the highlight-blocked power-up. On request it marks every blocked tile as highlighted for
 * the number of matches set by highlightBlockedMatchCountCooldown, and broadcasts cooldown start,
 * progress and completion as EvTilesMatched counts down. activeCounter is the shared state: tiles
 * whose blocked state changes read it to decide their highlight, and SyncPowerUpCooldown queries
 * read it to report the cooldown.
 */
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public class SyncHighlightBlocked
    {
        public bool executed;
    }

    public struct EvTileBlockedStateChanged
    {
        public Tile tile;

        public EvTileBlockedStateChanged(Tile tile)
        {
            this.tile = tile;
        }
    }

    [PublicAPI]
    public class HighlightBlockedHandler : FieldEventHandler<SyncHighlightBlocked>
    {
        /// <summary>
        /// Matches left before the highlight ends; zero or below means inactive.
        /// </summary>
        private int activeCounter;

        public override void SubscribeToEvents(Field field)
        {
            base.SubscribeToEvents(field);

            EventManager.Subscribe<EvTileBlockedStateChanged>(OnTileBlockedStateChanged);
            EventManager.Subscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);

            activeCounter = 0;
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            EventManager.Unsubscribe<EvTileBlockedStateChanged>(OnTileBlockedStateChanged);
            EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            EventManager.Unsubscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);
        }

        /// <summary>
        /// Matches are subscribed to only here, so the countdown starts with this request; the
        /// executed flag tells the caller the power-up was applied.
        /// </summary>
        protected override void OnEvent(SyncHighlightBlocked ev)
        {
            activeCounter = GameplaySettings.Instance.highlightBlockedMatchCountCooldown;
            EventManager.Broadcast(new EvPowerUpCooldownStart(ConsumableType.Highlight));

            SetHighlightBlocked(true);
            ev.executed = true;

            EventManager.Subscribe<EvTilesMatched>(OnTilesMatched);
        }

        private void OnTileBlockedStateChanged(EvTileBlockedStateChanged ev)
        {
            ev.tile.HighlightBlocked = ev.tile.Blocked && activeCounter > 0;
        }

        /// <summary>
        /// The pre-decrement means the current match counts. With a cooldown of 3, the first two
        /// matches leave 2 and 1, giving progress 0.67 and 0.33, and the third reaches 0, clears
        /// the highlights and stops listening.
        /// </summary>
        private void OnTilesMatched(EvTilesMatched ev)
        {
            // Highlight cooldown
            if (--activeCounter > 0)
            {
                EventManager.Broadcast(
                    new EvPowerUpCooldownProgress(
                        ConsumableType.Highlight,
                        (float) activeCounter / GameplaySettings.Instance.highlightBlockedMatchCountCooldown));
            }
            else
            {
                // Highlight cooldown completed
                SetHighlightBlocked(false);
                EventManager.Broadcast(new EvPowerUpCooldownComplete(ConsumableType.Highlight));
                EventManager.Unsubscribe<EvTilesMatched>(OnTilesMatched);
            }
        }

        private void OnSyncPowerUpCooldown(SyncPowerUpCooldown ev)
        {
            if (ev.powerUpType == ConsumableType.Highlight)
            {
                ev.cooldown = activeCounter > 0;
                // Progress is the remaining share of the cooldown, starting at 1 and falling
                // toward 0.
                ev.progress = (float) activeCounter / GameplaySettings.Instance.highlightBlockedMatchCountCooldown;
            }
        }

        private void SetHighlightBlocked(bool highlightBlocked)
        {
            foreach (var tile in field.Tiles)
            {
                // Only blocked tiles are highlighted; passing false clears every tile.
                tile.HighlightBlocked = highlightBlocked && tile.Blocked;
            }
        }
    }
}
