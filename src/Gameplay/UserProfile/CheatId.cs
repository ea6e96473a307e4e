/*
 * Debug cheats that can be enabled; None is 0.
 */
namespace Assets.Scripts.Gameplay.UserProfile
{
    public enum CheatId
    {
        None = 0,

        CheatUnlockDoor,
        CheatRepeatStoryPoints,

        CheatUnlockLevels,
        CheatUnlockFeatures
    }
}
