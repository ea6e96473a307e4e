/*
 * Runs lightning strikes that remove matching pairs one after another. Each request sets a tile
 * budget of twice pairsCount. A recursive chain picks a random pair, strikes its two tiles on
 * timers, destroys them, then starts the next pair. The chain stops when the budget is used, when
 * no pair remains, or when the level goal was reached under a reason other than TileBonus, and it
 * then broadcasts EvLightningComplete. Only the Lightning reason broadcasts cooldown events.
 */
using System.Linq;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.UI.PowerUps;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public class SyncLightning
    {
        public int pairsCount;
        public bool executed;
        public MatchReason reason;

        public SyncLightning(int pairsCount, MatchReason reason)
        {
            this.pairsCount = pairsCount;
            this.reason = reason;
        }
    }

    public struct EvLightningComplete
    {
        public MatchReason reason;

        public EvLightningComplete(MatchReason reason)
        {
            this.reason = reason;
        }
    }

    [PublicAPI]
    public class LightningHandler : FieldEventHandler<SyncLightning>
    {
        private bool levelCompleted;
        /// <summary>
        /// Tile budget of the current request, used as the denominator of progress.
        /// </summary>
        private int tilesCount;
        /// <summary>
        /// Tiles still to strike; lowered by one per tile, and set to zero when the chain fails to
        /// start or a Lightning run ends.
        /// </summary>
        private int activeCounter;

        public override void SubscribeToEvents(Field field)
        {
            base.SubscribeToEvents(field);

            levelCompleted = false;

            EventManager.Subscribe<EvLevelGoalReached>(OnLevelGoalReached);
            EventManager.Subscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);

            activeCounter = 0;
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            EventManager.Unsubscribe<EvLevelGoalReached>(OnLevelGoalReached);
            EventManager.Unsubscribe<SyncPowerUpCooldown>(OnSyncPowerUpCooldown);
        }

        private void OnLevelGoalReached(EvLevelGoalReached ev)
        {
            levelCompleted = true;
        }

        private void OnSyncPowerUpCooldown(SyncPowerUpCooldown ev)
        {
            if (ev.powerUpType == ConsumableType.Lightning)
            {
                ev.cooldown = activeCounter > 0;
                // The zero check also avoids dividing by tilesCount before any request has set it.
                ev.progress = activeCounter <= 0 ? 0f : (float)activeCounter / tilesCount;
            }
        }

        protected override void OnEvent(SyncLightning ev)
        {
            // With pairsCount 2 the budget is 4. Each struck tile lowers activeCounter, to 2 after
            // the first pair and to 0 after the second, which ends the chain.
            tilesCount = ev.pairsCount * 2;
            activeCounter = tilesCount;

            var result = LightningPairRecursive(TimerType.GameGraphic, ev.reason);
            ev.executed = result;

            // When no pair exists at all, the counter is reset so queries report no cooldown.
            if (!result)
            {
                activeCounter = 0;
            }
            else if (ev.reason == MatchReason.Lightning)
            {
                EventManager.Broadcast(new EvPowerUpCooldownStart(ConsumableType.Lightning));
            }
        }

        private Tuple2<Tile, Tile> SelectCurrentMatchingPair()
        {
            return field.SelectCurrentMatchingPair(
                field.GetAvailableTiles().Shuffle().ToArray(),
                field.GetVisibleBlockedTiles().Shuffle().ToArray());
        }

        private bool LightningPairRecursive(TimerType timerType, MatchReason reason)
        {
            var tilesForMatch = SelectCurrentMatchingPair();

            if (tilesForMatch == null)
            {
                return false;
            }

            EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, true));
            
            tilesForMatch.Item1.ScheduledForRemoving = true;
            tilesForMatch.Item2.ScheduledForRemoving = true;

            // The callback runs only after both tiles' timers have fired, but this method returns
            // true at once, so executed shows only that a first pair was found.
            LightningPair(timerType, reason, tilesForMatch,
                () =>
                {
                    EventManager.Broadcast(new EvTilesMatched(tilesForMatch, reason));

                    tilesForMatch.Item1.DisappearAndDestroy();
                    tilesForMatch.Item2.DisappearAndDestroy();

                    // Cancel lightning if level completed and algorithm is lightning, not bonus
                    if (activeCounter == 0 || (levelCompleted && reason != MatchReason.TileBonus) || !LightningPairRecursive(timerType, reason))
                    {
                        // Reached when the budget is used up, the level goal was met under a
                        // non-bonus reason, or the recursive call found no pair; a successful
                        // recursive call instead continues the chain.
                        EventManager.Broadcast(new EvLightningComplete(reason));

                        if (reason == MatchReason.Lightning)
                        {
                            activeCounter = 0;
                            EventManager.Broadcast(new EvPowerUpCooldownComplete(ConsumableType.Lightning));
                        }
                    }

                    EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, false));
                }
            );

            return true;
        }

        private void LightningPair(
            TimerType timerType,
            MatchReason reason,
            Tuple2<Tile, Tile> pair,
            UnityAction action)
        {
            // Strikes the first tile, and from its timer callback the second, so action runs only
            // after both delays.
            LightningTile(
                timerType,
                reason,
                pair.Item1,
                () => LightningTile(timerType, reason, pair.Item2, action)
            );
        }

        private void LightningTile(
            TimerType timerType,
            MatchReason reason,
            Tile tile,
            UnityAction action)
        {
            activeCounter--;

            if (reason == MatchReason.Lightning)
            {
                EventManager.Broadcast(
                    new EvPowerUpCooldownProgress(
                        ConsumableType.Lightning, 
                        (float)activeCounter / tilesCount));
            }

            field.Level.UnregisterTile(tile);
            
            // Tile should go to the matching area
            tile.StartMatching();
            
            // Plays lightning effects
            tile.LightningEffect();
            
            // Schedule next lightning
            var wrapper = field.Level.gameObject.AddComponent<DisposableWraper>();
            // The timer waits lightningInterval seconds converted to milliseconds, so 0.25 gives
            // 250. The combined delegate runs action and then the wrapper's Destroy.
            wrapper.Init(new Timer(timerType, (int)(GameplaySettings.Instance.lightningInterval * 1000), action + wrapper.Destroy, null));
        }
    }
}
