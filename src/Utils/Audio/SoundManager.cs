/*
 * Owns sound-effect playback and settings, with the on/off flag and the volume kept in
 * PlayerPrefs. Other code reaches it only through the event bus: EvPlaySound plays a clip,
 * EvToggleSound and EvChangeSoundVolume change settings, and SyncSoundParams reads them. Every
 * settings change is written to PlayerPrefs first and then pushed onto the AudioSource by
 * ValidateState. A toggle also broadcasts EvSoundSettingChanged, which on/off displays follow.
 */
using UnityEngine;


namespace Assets.Scripts.Utils.Audio
{
    /// <summary>
    /// OnSyncSoundParams fills this in place, and because it is a class the sender's instance
    /// carries the answer.
    /// </summary>
    public class SyncSoundParams
    {
        public bool enabled;
        public float volume;
    }
    
    public struct EvChangeSoundVolume
    {
        public readonly float volume;
        
        public EvChangeSoundVolume(float volume)
        {
            this.volume = volume;
        }
    }
    
    public struct EvSoundSettingChanged
    {
        public readonly bool enabled;
        
        public EvSoundSettingChanged(bool enabled)
        {
            this.enabled = enabled;
        }
    }
    
    public struct EvPlaySound
    {
        public readonly Sound id;
        public EvPlaySound(Sound id)
        {
            this.id = id;
        }
    }
    
    [RequireComponent(typeof(AudioSource))]
    [HelpURL("http://wiki.zenrofen.example/mahjong/development/content/audio#sound_fx")]
    public class SoundManager : MonoBehaviour
    {
        private const string SOUND_VOLUME_KEY = "SoundVolume";
        private const string SOUND_ENABLED_KEY = "SoundEnabled";
        private AudioSource source;
        public SoundDesc[] sounds;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
        }
        
        private void OnEnable()
        {
            EventManager.Subscribe<EvToggleSound>(OnToggleSound);
            EventManager.Subscribe<EvPlaySound>(OnPlaySound);
            EventManager.Subscribe<SyncSoundParams>(OnSyncSoundParams);
            EventManager.Subscribe<EvChangeSoundVolume>(OnChangeSoundVolume);
        }
        
        private void OnDisable()
        {
            EventManager.Unsubscribe<EvToggleSound>(OnToggleSound);
            EventManager.Unsubscribe<EvPlaySound>(OnPlaySound);
            EventManager.Unsubscribe<SyncSoundParams>(OnSyncSoundParams);
            EventManager.Unsubscribe<EvChangeSoundVolume>(OnChangeSoundVolume);
        }

        private void Start()
        {
            // Awake has already fetched the AudioSource, so this first call applies the saved
            // settings at launch.
            ValidateState();
        }

        private void OnToggleSound(EvToggleSound ev)
        {
            SoundEnabled = !SoundEnabled;
            
            ValidateState();
            
            EventManager.Broadcast(new EvSoundSettingChanged(SoundEnabled));
        }

        private void OnPlaySound(EvPlaySound ev)
        {
            // A linear scan plays only the first SoundDesc whose id matches. An unknown id, or
            // sound turned off, plays nothing.
            if (SoundEnabled)
            {
                foreach (var sound in sounds)
                {
                    if (sound.id == ev.id)
                    {
                        source.PlayOneShot(sound.clip);
                        break;
                    }
                }
            }
        }

        private void OnSyncSoundParams(SyncSoundParams ev)
        {
            ev.enabled = SoundEnabled;
            ev.volume = SoundVolume;
        }

        private void OnChangeSoundVolume(EvChangeSoundVolume ev)
        {
            // A volume of 0 or less turns sound off but keeps the stored volume. Moving from 0.6
            // to 0 leaves SoundVolume at 0.6, so a later toggle sets source.volume back to 0.6.
            SoundEnabled = ev.volume > 0;
            
            if (SoundEnabled)
            {
                SoundVolume = ev.volume;
            }
            
            ValidateState();
        }

        private static float SoundVolume
        {
            // Reads as full volume 1 when nothing has been saved. Every write is saved at once.
            get { return PlayerPrefs.GetFloat(SOUND_VOLUME_KEY, 1f); }
            set
            {
                PlayerPrefs.SetFloat(SOUND_VOLUME_KEY, value);
                PlayerPrefs.Save();
            }
        }

        private static bool SoundEnabled
        {
            // The flag is stored inverted, with 0 for on and 1 for off. A missing key, which
            // GetInt reads as 0, therefore counts as on.
            get { return PlayerPrefs.GetInt(SOUND_ENABLED_KEY) == 0; }
            set
            {
                PlayerPrefs.SetInt(SOUND_ENABLED_KEY, value ? 0 : 1);
                PlayerPrefs.Save();
            }
        }
        
        private void ValidateState()
        {
            source.volume = !SoundEnabled ? 0 : SoundVolume;
        }
    }
}
