/*
 * Plays music themes on the attached AudioSource in response to events from EventManager, and
 * keeps the volume and on/off settings in PlayerPrefs. A theme switch fades the source out and
 * then calls PlayClip, which starts the new theme's first or a random clip. Each EvUpdate tick
 * checks whether the source has stopped and starts the next clip, up to the last one for a theme
 * that does not loop. Every settings change ends in ValidateState, which applies the stored values
 * to the source's volume.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Audio
{
    [HelpURLAttribute("http://wiki.studio.example/mahjong/development/content/audio#music")]
    [RequireComponent(typeof(AudioSource))]
    public class MusicManager : MonoBehaviour
    {
        [System.Serializable]
        public class MusicThemeDesc
        {
            public MusicTheme id;
            public AudioClip[] clips;
            public bool shuffle;
            public bool loop;
            public float delayInSec;
        }

        public MusicThemeDesc[] themes;
        private AudioSource source;
        private MusicTheme currentThemeId;
        private int currentClipIndex = 0;
        /// <summary>
        /// Set while a fade-out coroutine runs, so that further theme switches during the fade only
        /// change currentThemeId and start no second fade.
        /// </summary>
        private bool fadeOutActivated = false;
        public float fadePeriodInSeconds = 2.0f;

        private const string MUSIC_VOLUME_KEY = "MusicVolume";
        private const string MUSIC_ENABLED_KEY = "MusicEnabled";

        private void Awake()
        {
            // Awake runs before OnEnable, so the source is set before any event handler can use
            // it.
            source = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvChangeMusicVolume>(OnChangeMusicVolume);
            EventManager.Subscribe<EvSwitchMusicTheme>(OnSwitchTheme);
            EventManager.Subscribe<EvToggleMusic>(OnToggleMusic);

            EventManager.Subscribe<SyncMusicParams>(OnSyncMusicParams);
            // Clip advancing runs on this event rather than on Unity's own Update.
            EventManager.Subscribe<EvUpdate>(OnUpdate);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvChangeMusicVolume>(OnChangeMusicVolume);
            EventManager.Unsubscribe<EvSwitchMusicTheme>(OnSwitchTheme);
            EventManager.Unsubscribe<EvToggleMusic>(OnToggleMusic);

            EventManager.Unsubscribe<SyncMusicParams>(OnSyncMusicParams);
            EventManager.Unsubscribe<EvUpdate>(OnUpdate);
        }

        private void Start()
        {
            ValidateState();
        }

        private void OnChangeMusicVolume(EvChangeMusicVolume ev)
        {
            // A volume of 0 turns music off but leaves the stored volume unchanged. For example,
            // after 0.6 then 0, toggling music back on restores 0.6.
            MusicEnabled = ev.volume > 0.0f; // Switch off music if volume is 0's
            if (MusicEnabled)
            {
                MusicVolume = ev.volume;
            }
            ValidateState();
        }

        private void OnSwitchTheme(EvSwitchMusicTheme ev)
        {
            if (currentThemeId != ev.id)
            {
                currentThemeId = ev.id;
                // If the event asks to wait for the current theme to finish, no fade starts:
                // the current clip stops looping, and OnUpdate starts the new theme's first clip
                // once the source stops.
                if(!fadeOutActivated && !ev.waitCurrentThemeCompleteon)
                {
                    fadeOutActivated = true;
                    StartCoroutine(AudioFadeOut.FadeOut(source, fadePeriodInSeconds, PlayClip));
                }
                else if (!fadeOutActivated)
                {
                    source.loop = false;
                    currentClipIndex = -1;
                }
            }
        }

        private void PlayClip()
        {
            fadeOutActivated = false;
            // The fade puts back the volume it started from; the settings may have changed since.
            ValidateState();
            foreach (var theme in themes)
            {
                if (theme.id == currentThemeId)
                {
                    // PlayClip reads currentThemeId when the fade ends, so the last theme
                    // requested during the fade is the one that plays.
                    currentClipIndex = theme.shuffle ? Random.Range(0, theme.clips.Length) : 0;
                    source.clip = theme.clips[currentClipIndex];
                    // Only a single-clip theme loops on the source itself. Multi-clip themes stop
                    // after each clip and are advanced by OnUpdate.
                    source.loop = theme.clips.Length <= 1 && theme.loop;
                    source.PlayDelayed(theme.delayInSec);
                    break;
                }
            }
        }

        private void OnUpdate(EvUpdate ev)
        {
            if (!source.isPlaying && currentThemeId != MusicTheme.None)
            {
                foreach (var theme in themes)
                {
                    if (theme.id == currentThemeId && (theme.loop || currentClipIndex + 1 < theme.clips.Length))
                    {
                        // Without shuffle the index wraps around: with 3 clips, index 2 becomes
                        // (2+1)%3 = 0. A theme that does not loop ends after its last clip.
                        currentClipIndex = theme.shuffle ? Random.Range(0, theme.clips.Length) : (currentClipIndex + 1) % theme.clips.Length;
                        source.clip = theme.clips[currentClipIndex];
                        source.loop = theme.clips.Length <= 1 && theme.loop;
                        source.PlayDelayed(theme.delayInSec);
                        break;
                    }
                }
            }
        }

        private void OnToggleMusic(EvToggleMusic ev)
        {
            MusicEnabled = !MusicEnabled;
            ValidateState();
            // Settings screens learn the new state from this broadcast.
            EventManager.Broadcast(new EvMusicSettingChanged(MusicEnabled));
        }

        private void OnSyncMusicParams(SyncMusicParams ev)
        {
            // The caller reads the filled-in fields back from the same event object.
            ev.enabled = MusicEnabled;
            ev.volume = MusicVolume;
        }

        private static float MusicVolume
        {
            set
            {
                PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, value);
                PlayerPrefs.Save();
            }

            get
            {
                return PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1.0f);
            }
        }

        private static bool MusicEnabled
        {
            set
            {
                // Enabled is stored as 0, so a missing key reads as enabled by default.
                PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, value ? 0 : 1);
                PlayerPrefs.Save();
            }

            get
            {
                return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY) == 0;
            }
        }

        private void ValidateState()
        {
            // A disabled source keeps playing at zero volume rather than stopping, so the track
            // position carries on.
            source.volume = MusicEnabled ? MusicVolume : 0.0f;
        }
    }
}
