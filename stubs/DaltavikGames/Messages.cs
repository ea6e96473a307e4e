// Stand-in for the DaltavikGames SDK's callback payloads: DaltavikErrorMessage, PlayerDataUpdatedData, PushNotificationRewardResponse (own code).
using System.Collections.Generic;

namespace DaltavikGames.Unity
{
    public class DaltavikErrorMessage
    {
        public string name;
        public string message;

        public DaltavikErrorMessage(string name, string message)
        {
            this.name = name;
            this.message = message;
        }
    }

    // New balances (by currency or item id) of what one update changed.
    public class PlayerDataUpdatedData
    {
        public Dictionary<int, int> Currencies { get; } = new Dictionary<int, int>();

        public Dictionary<int, int> Items { get; } = new Dictionary<int, int>();
    }

    public class PushNotificationRewardResponse
    {
        public RewardData data;

        public class RewardData
        {
            public RewardEventData eventData;
        }

        public class RewardEventData
        {
            public int currencyId;
            public int reward;
        }
    }
}
