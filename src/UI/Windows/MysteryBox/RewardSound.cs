/*
 * Editor record assigning a sound to a mystery box reward by consumable type.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils.Audio;

namespace Assets.Scripts.UI.Windows.MysteryBox
{
    [Serializable]
    public struct RewardSound
    {
        public ConsumableType type;

        public Sound sound;
    }
}
