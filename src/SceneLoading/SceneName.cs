/*
 * Unity scene identifiers, with utility scenes below 10 and then one band of ten per case.
 */
namespace Assets.Scripts.SceneLoading
{
    public enum SceneName
    {
        None = 0,

        MainMenu = 1,
        SceneLoading = 2,
        HeroViewer = 3,
        Preloader = 4,
        LevelEditor = 5,

        /// <summary>
        /// Case bands start at 10, 20, 30 and 40 in CaseId order, and chapter n adds n - 1, so
        /// MMD_Ch02 is 31.
        /// </summary>
        WDM_Ch01 = 10,
        WDM_Ch02 = 11,
        WDM_Ch03 = 12,

        MOE_Ch01 = 20,
        MOE_Ch02 = 21,
        MOE_Ch03 = 22,

        MMD_Ch01 = 30,
        MMD_Ch02 = 31,
        MMD_Ch03 = 32,

        ADG_Ch01 = 40,
        ADG_Ch02 = 41,
        ADG_Ch03 = 42,
    }
}
