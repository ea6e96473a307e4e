/*
 * Two event structs without fields; only their types are sent.
 */
namespace Assets.Scripts.UI.Windows.LevelResults
{
    public struct EvBonusAnimationComplete
    {
    }

    public struct EvSpeedUpBonusEffect
    {
    }
}
