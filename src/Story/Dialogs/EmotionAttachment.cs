/*
 * Maps a hero emotion to a Spine attachment name, chosen in the Inspector from the skeleton.
 */
using System;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs
{
    [Serializable]
    public struct EmotionAttachment
    {
        public HeroEmotion id;

        [SpineAttachment]
        public string emotionAttachment;
    }
}
