/*
 * Named game flags; the values are sparse, jumping from 1 to 200.
 */
namespace Assets.Scripts.Utils
{
    public enum GameFlag
    {
        None = 0,

        ShowNextCaseInSelectCaseWindow = 1,

        DaltavikSDKInitialized = 200,
    }
}
