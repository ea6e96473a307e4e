/*
 * Why player data changed, covering purchases, rewards, item use, server sync and resets.
 */
namespace Assets.Scripts.Gameplay.UserProfile
{
    public enum PlayerDataUpdateReason
    {
        /// <summary>
        /// Values follow declaration order from 0, so add new members only at the end to keep
        /// existing numbers.
        /// </summary>
        None,
        RewardAds,
        ItemBought,
        ItemSold,
        ItemUsed,
        EventReward,
        LoginReward,
        IAP,
        PlayerLevelUp,
        LevelComplete,
        ItemUpgrade,
        BonusFeatures,
        Trade,
        ClientServerMismatch,
        ItemPickedUp,
        ServerUpdate,
        DailyBonus,
        Rush,
        Gift,
        Cancel,
        Collection,
        Reset,
        InitialValue
    }
}
