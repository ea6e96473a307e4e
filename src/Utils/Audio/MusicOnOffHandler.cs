/*
 * Mirrors the music on/off setting into two inspector events. At Start it reads the current
 * setting through a SyncMusicParams broadcast, and while enabled it follows each
 * EvMusicSettingChanged. onMusicOn always receives the enabled flag and onMusicOff its negation,
 * so exactly one of the two gets true.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Assets.Scripts.Utils.Audio
{
    public class MusicOnOffHandler : MonoBehaviour
    {
        public UnityEventBool onMusicOn;
        public UnityEventBool onMusicOff;
        
        private void OnEnable()
        {
            EventManager.Subscribe<EvMusicSettingChanged>(OnMusicSettingChanged);
        }
        
        private void OnDisable()
        {
            EventManager.Unsubscribe<EvMusicSettingChanged>(OnMusicSettingChanged);
        }

        private void Start()
        {
            var musicParams = EventManager.SyncBroadcast(new SyncMusicParams());
            onMusicOn.Invoke(musicParams.enabled);
            onMusicOff.Invoke(!musicParams.enabled);
        }

        private void OnMusicSettingChanged(EvMusicSettingChanged ev)
        {
            onMusicOn.Invoke(ev.enabled);
            onMusicOff.Invoke(!ev.enabled);
        }
    }
}
