/*
 * Steps a loader can run: location, external audio, localizations and game config.
 */
namespace Assets.Scripts.SceneLoading
{
    public enum LoadOperation
    {
        None,
        LoadLocation,
        LoadExternalSounds,
        LoadExternalMusic,

        LoadLocalizations,

        LoadGameConfig,
    }
}
