// Stand-in for the DaltavikGames SDK's Daltavik component (publisher game server), a local replacement (own code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DaltavikGames.Unity.Helpers.IAPPackages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DaltavikGames.Unity
{
    public class Daltavik : MonoBehaviour
    {
        const string PrivateAccess = "private";

        static Daltavik live;
        static JObject config = new JObject();
        static Dictionary<string, int> startWallet = new Dictionary<string, int>();
        static Dictionary<string, int> startInventory = new Dictionary<string, int>();
        static PackagesAndPromotions packages;
        static string userId;
        static string privateGameState;

        List<Action> pending = new List<Action>();

        public static string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "daltavik-data.json");

        public static string StateFile { get; set; }

        public static PlayerData PlayerData { get; private set; }

        public static GameData GameData { get; private set; }

        public static Daltavik Instance
        {
            get
            {
                if (live == null)
                {
                    live = FindObjectOfType<Daltavik>();
                }
                return live;
            }
        }

        public static Daltavik MonoInstance
        {
            get { return Instance; }
        }

        public event Action OnConfigUpdated;
        public event Action<DaltavikErrorMessage> OnConfigError;
        public event Action<string> OnGameStateUpdated;
        public event Action<DaltavikErrorMessage> OnGameStateError;
        public event Action OnPlayerDataAvailable;
        public event Action<DaltavikErrorMessage> OnPlayerDataError;
        public event Action OnDaltavikGameDataAvailable;
        public event Action<DaltavikErrorMessage> OnDaltavikGameDataError;
        public event Action<string, PlayerDataUpdatedData> OnPlayerDataUpdated;
        public event Action<PushNotificationRewardResponse> OnReward;

        void Awake()
        {
            live = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(live, this))
            {
                live = null;
            }
        }

        // The server's answers to Initialize arrive on the next frame.
        void Update()
        {
            if (pending.Count == 0)
            {
                return;
            }
            var calls = pending;
            pending = new List<Action>();
            foreach (var call in calls)
            {
                call();
            }
        }

        public void Initialize()
        {
            var dataError = LoadData();
            var stateError = LoadState(out var wallet, out var inventory);
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString("N");
            }
            PlayerData = new PlayerData(GameData, wallet ?? StartBalances(true), inventory ?? StartBalances(false));
            if (stateError == null)
            {
                Save();
            }
            Debug.Log("Daltavik.Initialize user=" + userId + " data=" + (dataError == null ? "ok" : dataError.message)
                      + " state=" + (stateError == null ? (StateFile ?? "memory") : stateError.message));

            pending = new List<Action>();
            pending.Add(() => Report(dataError, OnDaltavikGameDataAvailable, OnDaltavikGameDataError));
            pending.Add(() => Report(dataError ?? stateError, OnPlayerDataAvailable, OnPlayerDataError));
            pending.Add(() => Report(dataError, OnConfigUpdated, OnConfigError));
            pending.Add(() =>
            {
                if (stateError == null)
                {
                    OnGameStateUpdated?.Invoke(PrivateAccess);
                }
                else
                {
                    OnGameStateError?.Invoke(stateError);
                }
            });
        }

        static void Report(DaltavikErrorMessage error, Action onSuccess, Action<DaltavikErrorMessage> onError)
        {
            if (error == null)
            {
                onSuccess?.Invoke();
            }
            else
            {
                onError?.Invoke(error);
            }
        }

        public string GetConfigValue(string key)
        {
            var token = key == null ? null : config[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public string GetPrivateGameState()
        {
            return privateGameState;
        }

        public void SetPrivateGameState(string state)
        {
            privateGameState = state;
            Save();
        }

        public string GetDaltavikUserId()
        {
            return userId;
        }

        public void ResetPlayerData()
        {
            if (PlayerData != null)
            {
                PlayerData.Reset(StartBalances(true), StartBalances(false));
            }
        }

        public PackagesAndPromotions GetPackagesAndPromotions()
        {
            return packages;
        }

        public void UpdatePackagesAndPromotions()
        {
            try
            {
                packages = new PackagesAndPromotions(ReadData()["packages"]?.ToObject<List<Package>>());
                Debug.Log("Daltavik.UpdatePackagesAndPromotions packages=" + packages.Packages.Count);
            }
            catch (Exception e)
            {
                Debug.LogError("Daltavik.UpdatePackagesAndPromotions failed: " + e.Message);
            }
        }

        public void SendCustomEvent(string eventName, Dictionary<string, object> parameters)
        {
            Debug.Log("Daltavik.SendCustomEvent " + eventName + " " + Describe(parameters));
        }

        public void TrackLevelStartEvent(string levelId)
        {
            Debug.Log("Daltavik.TrackLevelStartEvent level=" + levelId);
        }

        public void TrackLevelCompleteEvent(string levelId, int score, int stars, int timeSpentSec)
        {
            Debug.Log(string.Format("Daltavik.TrackLevelCompleteEvent level={0} score={1} stars={2} time={3}", levelId, score, stars, timeSpentSec));
        }

        public void TrackLevelFailedEvent(string levelId, int score, int stars, int timeSpentSec)
        {
            Debug.Log(string.Format("Daltavik.TrackLevelFailedEvent level={0} score={1} stars={2} time={3}", levelId, score, stars, timeSpentSec));
        }

        public void TrackMilestoneAchievedEvent(string milestone)
        {
            Debug.Log("Daltavik.TrackMilestoneAchievedEvent milestone=" + milestone);
        }

        public void TrackIAPPurchasedEvent(string productId, string transactionId, string token)
        {
            Debug.Log(string.Format("Daltavik.TrackIAPPurchasedEvent product={0} transaction={1} token={2}", productId, transactionId, token));
        }

        public void TrackIAPFailedEvent(string error, string productId)
        {
            Debug.Log(string.Format("Daltavik.TrackIAPFailedEvent product={0} error={1}", productId, error));
        }

        public void TrackIAPRestoredEvent(string productId, string transactionId, string purchaseDate)
        {
            Debug.Log(string.Format("Daltavik.TrackIAPRestoredEvent product={0} transaction={1} date={2}", productId, transactionId, purchaseDate));
        }

        internal static void PlayerDataChanged(string reason, PlayerDataUpdatedData data)
        {
            Save();
            var sdk = Instance;
            if (sdk != null)
            {
                sdk.OnPlayerDataUpdated?.Invoke(reason, data);
            }
        }

        internal static void PlayerDataFailed(DaltavikErrorMessage error)
        {
            Debug.LogWarning("Daltavik player data error " + error.name + ": " + error.message);
            var sdk = Instance;
            if (sdk != null)
            {
                sdk.OnPlayerDataError?.Invoke(error);
            }
        }

        internal static string Describe(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            if (parameters == null)
            {
                return "{}";
            }
            return "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
        }

        static JObject ReadData()
        {
            return JObject.Parse(File.ReadAllText(DataFile));
        }

        static DaltavikErrorMessage LoadData()
        {
            try
            {
                var data = ReadData();
                GameData = data.ToObject<GameData>();
                config = data["config"] as JObject ?? new JObject();
                startWallet = data["startWallet"]?.ToObject<Dictionary<string, int>>() ?? new Dictionary<string, int>();
                startInventory = data["startInventory"]?.ToObject<Dictionary<string, int>>() ?? new Dictionary<string, int>();
                packages = new PackagesAndPromotions(data["packages"]?.ToObject<List<Package>>());
                return null;
            }
            catch (Exception e)
            {
                GameData = new GameData();
                config = new JObject();
                startWallet = new Dictionary<string, int>();
                startInventory = new Dictionary<string, int>();
                packages = new PackagesAndPromotions(null);
                return new DaltavikErrorMessage("GameDataError", "cannot load " + DataFile + ": " + e.Message);
            }
        }

        static DaltavikErrorMessage LoadState(out Dictionary<int, int> wallet, out Dictionary<int, int> inventory)
        {
            wallet = null;
            inventory = null;
            userId = null;
            privateGameState = null;
            if (StateFile == null || !File.Exists(StateFile))
            {
                return null;
            }
            try
            {
                var state = JObject.Parse(File.ReadAllText(StateFile));
                userId = (string)state["userId"];
                privateGameState = (string)state["privateGameState"];
                wallet = state["wallet"]?.ToObject<Dictionary<int, int>>();
                inventory = state["inventory"]?.ToObject<Dictionary<int, int>>();
                return null;
            }
            catch (Exception e)
            {
                return new DaltavikErrorMessage("GameStateError", "cannot load " + StateFile + ": " + e.Message);
            }
        }

        static Dictionary<int, int> StartBalances(bool currencies)
        {
            var result = new Dictionary<int, int>();
            foreach (var pair in currencies ? startWallet : startInventory)
            {
                var id = currencies ? GameData.Currencies.FirstOrDefault(c => c.Name == pair.Key)?.Id
                                    : GameData.Items.FirstOrDefault(i => i.Name == pair.Key)?.Id;
                if (id.HasValue)
                {
                    result[id.Value] = pair.Value;
                }
            }
            return result;
        }

        static void Save()
        {
            if (StateFile == null || PlayerData == null)
            {
                return;
            }
            var state = new JObject
            {
                ["userId"] = userId,
                ["wallet"] = JObject.FromObject(PlayerData.Wallet.values),
                ["inventory"] = JObject.FromObject(PlayerData.Inventory.values),
                ["privateGameState"] = privateGameState
            };
            var directory = Path.GetDirectoryName(Path.GetFullPath(StateFile));
            Directory.CreateDirectory(directory);
            File.WriteAllText(StateFile, state.ToString(Formatting.Indented));
        }
    }
}
