/*
 * Serializable editor record describing one music theme, combining a clip list with settings for
 * order, repetition and the gap between clips.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Utils.Audio
{
    /// <summary>
    /// Collection of clips for a theme. If the shuffle is disabled, clips from this 
    /// collection will be played in a row. Theme is set up in the <see cref="MusicManager"/>
    /// inside the Unity editor.
    /// </summary>
    [Serializable]
    public struct MusicThemeDesc
    {
        /// <summary>
        /// Theme this entry configures; an unset entry gets None, the enum's 0 default.
        /// </summary>
        public MusicTheme id;

        /// <summary>
        /// Played in array order when shuffle is off.
        /// </summary>
        public AudioClip[] clips;

        /// <summary>
        /// If true, the clips are played in random sequence.
        /// </summary>
        public bool shuffle;

        /// <summary>
        /// If true, the theme is played in infinite cycle
        /// </summary>
        public bool loop;

        /// <summary>
        /// If the theme doesn't loop, then the delay is used
        /// between playing compositions
        /// </summary>
        [Range(0, 10)]
        public float delayInSec;
    }
}
