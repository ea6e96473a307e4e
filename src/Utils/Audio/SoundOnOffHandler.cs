/*
 * Mirrors the sound-effect on/off setting into two inspector events. At Start it asks SoundManager
 * through SyncSoundParams, and while enabled it follows each EvSoundSettingChanged. onSoundOn
 * always receives the enabled flag and onSoundOff its negation, so exactly one of the two gets
 * true.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Assets.Scripts.Utils.Audio
{
    public class SoundOnOffHandler : MonoBehaviour
    {
        public UnityEventBool onSoundOn;
        public UnityEventBool onSoundOff;
        
        private void OnEnable()
        {
            EventManager.Subscribe<EvSoundSettingChanged>(OnSoundSettingChanged);
        }
        
        private void OnDisable()
        {
            EventManager.Unsubscribe<EvSoundSettingChanged>(OnSoundSettingChanged);
        }

        private void Start()
        {
            var soundParams = EventManager.SyncBroadcast(new SyncSoundParams());
            onSoundOn.Invoke(soundParams.enabled);
            onSoundOff.Invoke(!soundParams.enabled);
        }

        private void OnSoundSettingChanged(EvSoundSettingChanged ev)
        {
            onSoundOn.Invoke(ev.enabled);
            onSoundOff.Invoke(!ev.enabled);
        }
    }
}
