/*
 * Serializable editor record describing one case: its consumable, id, cover art, unlock text key
 * and per-chapter covers.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core
{
    [System.Serializable]
    public struct CaseDesc
    {
        public ConsumableType type;
        public CaseId id;
        public Sprite cover;

        public string unlockDescriptionTextId;

        public Sprite[] chapterCovers;

    }

}
