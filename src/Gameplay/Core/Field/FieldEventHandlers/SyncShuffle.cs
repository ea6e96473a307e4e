/*
 * A shuffle request holding the PowerUpReason given at construction and an executed flag, false
 * until set.
 */
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers
{
    public class SyncShuffle
    {
        public PowerUpReason reason;
        public bool executed;

        public SyncShuffle(PowerUpReason reason)
        {
            this.reason = reason;
        }
    }
}
