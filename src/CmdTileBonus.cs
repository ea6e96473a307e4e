/*
 * Executor command that fires one tile-bonus lightning and stays incomplete until that lightning
 * and every extra one started by speed-up bonus effects has reported completion. If the first
 * lightning is not executed, the command completes at once.
 */
using System;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.UI.Windows.LevelResults;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts
{
    public class CmdTileBonus : ICommand
    {
        private Executor executorOrNull;
        private int lightningCount;

        public bool Completed { get; private set; }

        public CmdTileBonus() { }

        public void Execute(Executor executor)
        {
            // Zero means only the first lightning is pending; each extra lightning adds one.
            lightningCount = 0;
            var sync = EventManager.SyncBroadcast(new SyncLightning(0, MatchReason.TileBonus));
            if (sync.executed)
            {
                EventManager.Subscribe<EvLightningComplete>(OnLightningComplete);
                EventManager.Subscribe<EvSpeedUpBonusEffect>(OnSpeedUpBonusEffect);
                executorOrNull = executor;
            }
            else
            {
                Completed = true;
                executor.ValidateCompletion();
            }          
        }

        void OnSpeedUpBonusEffect(EvSpeedUpBonusEffect ev)
        {
            var sync = EventManager.SyncBroadcast(new SyncLightning(0, MatchReason.TileBonus));
            if(sync.executed)            
                lightningCount++;            
        }

        void OnLightningComplete(EvLightningComplete ev)
        {
            // Completes once completions outnumber the extra lightnings. With one speed-up the
            // count goes to 1, drops to 0 after the first completion and to -1 after the second,
            // which ends the command. Completions with other reasons are ignored.
            if (executorOrNull != null && ev.reason == MatchReason.TileBonus && --lightningCount < 0)
            {
                Completed = true;
                executorOrNull.ValidateCompletion();
                EventManager.Unsubscribe<EvLightningComplete>(OnLightningComplete);
                EventManager.Unsubscribe<EvSpeedUpBonusEffect>(OnSpeedUpBonusEffect);
            }
        }

        /// <summary>
        /// Unsubscribing here also covers a command that is disposed before it finishes.
        /// </summary>
        public void Dispose()
        {
            EventManager.Unsubscribe<EvLightningComplete>(OnLightningComplete);
            EventManager.Unsubscribe<EvSpeedUpBonusEffect>(OnSpeedUpBonusEffect);
        }
    }
}
