/*
 * Lists the timer clocks; TimerMax is last and equals the kind count, five.
 */
namespace Assets.Scripts.Utils.Timers
{
    #region Enums

    public enum TimerType
    {
        UnityGraphic,
        UnityLogic,
        GameGraphic,
        GameLogic,
        RealLogic,

        TimerMax
    }

    #endregion
}
