/*
 * Lists the advertisement kinds the ad SDK can show. Unknown comes last and covers any kind that
 * is not recognised.
 */
namespace DaltavikGames.Unity.Base.SDK
{
    public enum enumAdType
    {
        RewardVideo, // Add this on any button that is allowed to increase player value. Video commercial that players must watch in order to get value.
        Interstitial, // Forced but short interruptive commercial
        MoreApps, // Forced but short commercial for more apps
        Unknown
    }
}
