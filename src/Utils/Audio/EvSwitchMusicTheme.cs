/*
 * Request to switch to a music theme, optionally after the current theme finishes; the flag
 * defaults to false.
 */
namespace Assets.Scripts.Utils.Audio
{
    public struct EvSwitchMusicTheme
    {
        public readonly MusicTheme id;
        public bool waitCurrentThemeCompleteon;
        public EvSwitchMusicTheme(MusicTheme id, bool waitCurrentThemeCompleteon = false)
        {
            this.id = id;
            this.waitCurrentThemeCompleteon = waitCurrentThemeCompleteon;
        }
    }
}
