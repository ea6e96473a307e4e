/*
 * Base for level mechanic controllers, which announce themselves on Start and report a met goal as
 * EvLevelGoalReached(true); it also declares the tiles-matched event.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics
{
    public abstract class MechanicControllerBase : MonoBehaviour
    {
        protected void ScheduleComplete()
        {
            EventManager.Broadcast(new EvLevelGoalReached(true));
        }
        
        /// <summary>
        /// Subclasses overriding Start must call base.Start, or EvMechanicControllerInstantiated is
        /// never sent.
        /// </summary>
        protected virtual void Start()
        {
            EventManager.Broadcast(new EvMechanicControllerInstantiated());
        }
    }

    public struct EvTilesMatched
    {
        public readonly Tuple2<Tile, Tile> tiles;
        public readonly MatchReason reason;

        public EvTilesMatched(Tuple2<Tile, Tile> tiles, MatchReason reason)
        {
            this.tiles = tiles;
            this.reason = reason;
        }
    }
}
