/*
 * Serializable record tying a consumable to its unlock condition and to whether an unlock window
 * is shown.
 */
using System;
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Gameplay
{
    [Serializable]
    public struct UnlockConfig
    {
        public ConsumableType type;

        public ActivationPrerequisites.ConditionDesc condition;

        public bool showUnlockWindow;
    }
}
