/*
 * Music event payloads: a volume-change request, a SyncMusicParams object with enabled and volume
 * fields to be filled in, and a notice of the new enabled state.
 */
namespace Assets.Scripts.Utils.Audio
{
    public struct EvChangeMusicVolume
    {
        public readonly float volume;
        public EvChangeMusicVolume(float volume)
        {
            this.volume = volume;
        }
    }

    public class SyncMusicParams
    {
        public bool enabled;
        public float volume;
    }

    public struct EvMusicSettingChanged
    {
        public readonly bool enabled;

        public EvMusicSettingChanged(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
