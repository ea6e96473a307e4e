/*
 * Serializable set of shared economy and lives values, with defaults that apply until other data
 * replaces them.
 */
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Core {
    [System.Serializable]
    public class SharedConfig {
        public RewardDesc[] mysteryBoxRewards;
        /// <summary>
        /// Three opening prices, one per array index.
        /// </summary>
        public int[] mysteryBoxOpenPrices = {0, 20, 50};
        public int refillTimerCoinsPrice = 30;
        public int refillTimerSecondsCount = 30;
        public int maxLivesCount = 5;
        /// <summary>
        /// 300 seconds gives one life every 5 minutes, up to maxLivesCount.
        /// </summary>
        public int lifeGenerationPeriodInSeconds = 300;
        public int keyPriceInCoins = 20;
    }
}
