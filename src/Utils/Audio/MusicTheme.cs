/*
 * Music themes for the location, for levels by mood, for dialogs and for a cutscene; None is 0.
 */
namespace Assets.Scripts.Utils.Audio
{
    public enum MusicTheme
    {
        None,

        Location,

        LevelPlayfulMystery,
        LevelSeriousSombre,
        LevelTenseDanger,
        DialogNormal,
        DialogSad,
        DialogSerious,
        LevelTenseDangerIntensive,
        CutsceneC01CH01,
    }
}
