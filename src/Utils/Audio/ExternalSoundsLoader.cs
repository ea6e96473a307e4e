/*
 * Same flow as the music loader, but it replaces SoundManager sound clips with .wav files from an
 * External/Sounds folder and answers LoadExternalSounds requests. It reports Progress while each
 * file loads, then sets Completed and calls OnLoadingComplete.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Utils.Audio
{
    public class ExternalSoundsLoader : MonoBehaviour, SceneLoading.ILoader
    {
        public float Progress { get; private set; }

        public bool Completed { get; private set; }

        public Action OnLoadingComplete { get; set; }

        private void Awake()
        {
            if (Application.platform != RuntimePlatform.WindowsEditor &&
                Application.platform != RuntimePlatform.WindowsPlayer)
            {
                // On any other platform the component removes itself, so no external sounds are
                // read.
                Destroy(this);
            }
        }

        private void OnEnable()
        {
            EventManager.Subscribe<SceneLoading.SyncStartLoading>(OnStartLoading);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<SceneLoading.SyncStartLoading>(OnStartLoading);
        }

        private IEnumerator Load()
        {
            var soundManager = FindObjectOfType<SoundManager>();
            if (soundManager != null)
            {
                var soundsCount = soundManager.sounds.Length;
                for (var i = 0; i < soundsCount; i++)
                {
                    // Sounds without a clip, or whose file is missing, keep their current clip and
                    // leave Progress where it was.
                    if (soundManager.sounds[i].clip == null) continue;

                    var path = Application.dataPath + "/../External/Sounds/" + soundManager.sounds[i].clip.name + ".wav";
                    if (!File.Exists(path)) continue;

                    Debug.Log("Load " + path);
                    var audioLoader = new WWW("file:///" + path);
                    while (!audioLoader.isDone)
                    {
                        // Example: with four sounds, the third (i = 2) half loaded gives 2/4 +
                        // 0.5/4 = 0.625.
                        Progress = ((float)i)/soundsCount + audioLoader.progress/soundsCount;
                        yield return null;
                    }
                    
                    soundManager.sounds[i].clip = audioLoader.GetAudioClip();
                    audioLoader.Dispose();
                }
            }

            // Set even when no SoundManager exists, so the loading step always finishes.
            Progress = 1f;
            Completed = true;
            if (OnLoadingComplete != null)
            {
                OnLoadingComplete();
            }

            yield return null;
        }

        private void OnStartLoading(SceneLoading.SyncStartLoading ev)
        {
            if (ev.type == SceneLoading.LoadOperation.LoadExternalSounds)
            {
                // Set before the coroutine starts so the sender of the request gets this loader
                // back.
                ev.loader = this;
                StartCoroutine(Load());
            }
        }
    }
}
