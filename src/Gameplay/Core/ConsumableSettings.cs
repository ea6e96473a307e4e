/*
 * Serializable display data for one consumable type, plus static helpers that map a case and
 * chapter to a chapter consumable type and classify types as currency or tile sets.
 */
using System;
using Assets.Scripts.Utils.Enums;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Gameplay.Core
{
    [Serializable]
    public class ConsumableSettings
    {
        public ConsumableType type;
        public Sprite icon92;
        public Sprite icon136;
        public Sprite icon180;
        public Sprite icon300;
        public string textTitle;
        public string textDesc;
        public UI.Windows.WindowID notEnoughWindowID;

        public static ConsumableType GetChapterConsumableType(CaseId caseId, byte chapterId = 0)
        {
            // Builds an enum name from the case's name and a one-based, two-digit chapter:
            // chapterId 0 gives Ch01 and 2 gives Ch03; the text is then parsed into ConsumableType
            // by name.
            return EnumUtils.Parse<ConsumableType>($"Case{caseId}Ch{chapterId + 1:D2}");
        }

        public static bool IsCurrency(ConsumableType type)
        {
            // Only Keys and Coins count as currency.
            switch(type)
            {
                case ConsumableType.Keys:
                case ConsumableType.Coins:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsTileSet(ConsumableType type)
        {
            switch(type)
            {
                case ConsumableType.TileSet01:
                case ConsumableType.TileSet02:
                case ConsumableType.TileSet03:
                case ConsumableType.TileSet04:
                case ConsumableType.TileSet05:
                case ConsumableType.TileSet06:
                    return true;
                default:
                    return false;
            }
        }
    }
}
