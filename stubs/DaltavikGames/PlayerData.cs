// Stand-in for the DaltavikGames SDK's PlayerData (wallet and inventory kept by the game server), own code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DaltavikGames.Unity
{
    public class PlayerData
    {
        readonly GameData gameData;

        internal PlayerData(GameData gameData, Dictionary<int, int> wallet, Dictionary<int, int> inventory)
        {
            this.gameData = gameData;
            Wallet = new Balances(gameData, true, wallet);
            Inventory = new Balances(gameData, false, inventory);
        }

        public Balances Wallet { get; }

        public Balances Inventory { get; }

        public int GetCurrencyBalance(int currencyId)
        {
            return Wallet.Get(currencyId);
        }

        public int GetItemAmount(int itemId)
        {
            return Inventory.Get(itemId);
        }

        public void BuyBundle(int bundleId, string reason, string location)
        {
            var bundle = gameData.GetBundle(bundleId);
            if (bundle == null)
            {
                Daltavik.PlayerDataFailed(new DaltavikErrorMessage("UnknownBundle", "no bundle with id " + bundleId));
                return;
            }
            foreach (var price in bundle.Prices)
            {
                if (Wallet.Get(price.CurrencyId) < price.Value)
                {
                    Daltavik.PlayerDataFailed(new DaltavikErrorMessage("InsufficientFunds",
                        "bundle " + bundleId + " costs " + price.Value + " of currency " + price.CurrencyId));
                    return;
                }
            }
            var update = new PlayerDataUpdatedData();
            foreach (var price in bundle.Prices)
            {
                Wallet.Apply(price.CurrencyId, -price.Value, update, reason, location);
            }
            foreach (var item in bundle.Items)
            {
                var target = gameData.Currencies.Any(c => c.Id == item.Id) ? Wallet : Inventory;
                target.Apply(item.Id, item.Amount, update, reason, location);
            }
            Daltavik.PlayerDataChanged(reason, update);
        }

        internal void Reset(Dictionary<int, int> wallet, Dictionary<int, int> inventory)
        {
            var update = new PlayerDataUpdatedData();
            Wallet.Replace(wallet, update.Currencies);
            Inventory.Replace(inventory, update.Items);
            Debug.Log("Daltavik.ResetPlayerData");
            Daltavik.PlayerDataChanged("Reset", update);
        }

        public class Balances
        {
            readonly GameData gameData;
            readonly bool currencies;
            internal readonly Dictionary<int, int> values;

            internal Balances(GameData gameData, bool currencies, Dictionary<int, int> values)
            {
                this.gameData = gameData;
                this.currencies = currencies;
                this.values = new Dictionary<int, int>(values);
            }

            public void Add(int id, int amount, string reason, string location)
            {
                Change(id, amount, 1, reason, location);
            }

            public void Subtract(int id, int amount, string reason, string location)
            {
                Change(id, amount, -1, reason, location);
            }

            internal int Get(int id)
            {
                return values.TryGetValue(id, out var value) ? value : 0;
            }

            void Change(int id, int amount, int sign, string reason, string location)
            {
                var name = NameOf(id);
                var delta = sign * amount;
                if (amount < 0)
                {
                    Daltavik.PlayerDataFailed(new DaltavikErrorMessage("InvalidAmount", "amount " + amount + " is negative"));
                    return;
                }
                if (name == null)
                {
                    Daltavik.PlayerDataFailed(new DaltavikErrorMessage(currencies ? "UnknownCurrency" : "UnknownItem",
                        "no " + (currencies ? "currency" : "item") + " with id " + id));
                    return;
                }
                if (Get(id) + delta < 0)
                {
                    Daltavik.PlayerDataFailed(new DaltavikErrorMessage("InsufficientFunds",
                        name + " balance " + Get(id) + " is less than " + (-delta)));
                    return;
                }
                var update = new PlayerDataUpdatedData();
                Apply(id, delta, update, reason, location);
                Daltavik.PlayerDataChanged(reason, update);
            }

            internal void Apply(int id, int delta, PlayerDataUpdatedData update, string reason, string location)
            {
                values[id] = Get(id) + delta;
                (currencies ? update.Currencies : update.Items)[id] = values[id];
                Debug.Log(string.Format("Daltavik.{0} {1} {2:+0;-0;+0} = {3} ({4}, {5})",
                    currencies ? "Wallet" : "Inventory", NameOf(id) ?? id.ToString(), delta, values[id], reason, location));
            }

            internal void Replace(Dictionary<int, int> newValues, Dictionary<int, int> changed)
            {
                foreach (var id in values.Keys.Union(newValues.Keys).ToList())
                {
                    values[id] = newValues.TryGetValue(id, out var value) ? value : 0;
                    changed[id] = values[id];
                }
            }

            string NameOf(int id)
            {
                return currencies ? gameData.Currencies.FirstOrDefault(c => c.Id == id)?.Name
                                  : gameData.Items.FirstOrDefault(i => i.Id == id)?.Name;
            }
        }
    }
}
