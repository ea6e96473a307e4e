/*
 * Mutes the AudioSource on this object whenever the sound setting is off: it reads the current
 * setting when enabled and follows change events while it stays enabled.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class CustomAudioSource : MonoBehaviour
    {
        private AudioSource source;

        private void Awake()
        {
            source = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<EvSoundSettingChanged>(OnSoundSettingsChanged);
            // Changes made while disabled are not heard, so the setting is read again on every
            // enable; Awake has already set source by this point.
            source.mute = !EventManager.SyncBroadcast(new SyncSoundParams()).enabled;
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvSoundSettingChanged>(OnSoundSettingsChanged);
        }

        private void OnSoundSettingsChanged(EvSoundSettingChanged ev)
        {
            source.mute = !ev.enabled;
        }
    }
}
