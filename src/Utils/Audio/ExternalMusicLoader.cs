/*
 * On the Windows editor and player only, replaces MusicManager theme clips with .ogg files of the
 * same clip name from an External/Music folder beside the data folder. When a SyncStartLoading
 * request of type LoadExternalMusic arrives, it puts itself on the event as the loader and runs
 * Load as a coroutine. Load updates Progress, then sets Completed and calls OnLoadingComplete at
 * the end.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Utils.Audio
{
    public class ExternalMusicLoader : MonoBehaviour, SceneLoading.ILoader
    {
        public float Progress { get; private set; }
        public bool Completed { get; private set; }
        public Action OnLoadingComplete { get; set; }

        private void Awake()
        {
            if (Application.platform != RuntimePlatform.WindowsEditor &&
                Application.platform != RuntimePlatform.WindowsPlayer)
            {
                // On any other platform the component removes itself, so no external music is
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
            var musicManager = FindObjectOfType<MusicManager>();
            if (musicManager != null)
            {
                var themesCount = musicManager.themes.Length;

                for (var i = 0; i < themesCount; i++)
                {
                    for (var j = 0; j < musicManager.themes[i].clips.Length; j++)
                    {
                        if (musicManager.themes[i].clips[j] == null) continue;

                        // Example: a clip named Intro maps to
                        // dataPath/../External/Music/Intro.ogg; empty slots and missing files keep
                        // the built-in clip.
                        var path = Application.dataPath + "/../External/Music/" + musicManager.themes[i].clips[j].name + ".ogg";
                        if (!File.Exists(path)) continue;

                        var audioLoader = new WWW("file:///" + path);
                        Debug.Log("Load " + path);
                        // Waits one frame at a time until the file has been read.
                        while (!audioLoader.isDone)
                            yield return null;

                        musicManager.themes[i].clips[j] = audioLoader.GetAudioClip();
                        audioLoader.Dispose();
                    }
                    // Updated only after a whole theme is done, so with four themes it reads 0,
                    // 0.25, 0.5 and 0.75 before the final 1.
                    Progress = ((float)i)/themesCount;
                }
            }

            // Reached even when no MusicManager exists, so whoever waits on Completed or the
            // callback still sees the load finish.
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
            if (ev.type == SceneLoading.LoadOperation.LoadExternalMusic)
            {
                // Set before the coroutine starts so the sender of the request gets this loader
                // back.
                ev.loader = this;
                StartCoroutine(Load());
            }
        }
    }
}
