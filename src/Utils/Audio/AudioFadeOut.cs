/*
 * Coroutine that lowers the volume linearly to zero over fadeTime seconds, then stops the source,
 * restores the original volume and calls onComplete. It must be driven with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Audio
{
    static class AudioFadeOut
    {
        public static IEnumerator FadeOut(AudioSource audioSource, float fadeTime, UnityAction onComplete)
        {
            if (!audioSource.isPlaying)
            {
                // A source that is not playing completes at once, and its volume is left
                // unchanged.
                onComplete();
            }
            else
            {
                var startVolume = audioSource.volume;

                while (audioSource.volume > 0)
                {
                    // Example: start volume 1, fadeTime 2 and a 0.016 s frame remove 0.008 per
                    // frame; Min makes the last step land exactly on zero.
                    audioSource.volume -= Math.Min(startVolume*Time.deltaTime/fadeTime, audioSource.volume);

                    yield return null;
                }

                audioSource.Stop();
                audioSource.volume = startVolume;
                onComplete();
            }
        }
    }
}
