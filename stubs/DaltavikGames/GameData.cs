// Stand-in for the DaltavikGames SDK's GameData (currencies, items, bundles and shop tabs from the game server), own code.
using System.Collections.Generic;
using System.Linq;

namespace DaltavikGames.Unity
{
    public class GameData
    {
        public List<Currency> Currencies { get; set; } = new List<Currency>();

        public List<Item> Items { get; set; } = new List<Item>();

        public List<Bundle> Bundles { get; set; } = new List<Bundle>();

        public ShopInfo Shop { get; set; } = new ShopInfo();

        public Bundle GetBundle(int bundleId)
        {
            return Bundles.FirstOrDefault(b => b.Id == bundleId);
        }

        public class Currency
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class Bundle
        {
            public int Id { get; set; }
            public List<Price> Prices { get; set; } = new List<Price>();
            public List<BundleItem> Items { get; set; } = new List<BundleItem>();
        }

        public class Price
        {
            public int CurrencyId { get; set; }
            public int Value { get; set; }
        }

        public class BundleItem
        {
            public int Id { get; set; }
            public int Amount { get; set; }
        }

        public class ShopInfo
        {
            public List<ShopTab> Tabs { get; set; } = new List<ShopTab>();
        }

        public class ShopTab
        {
            public string Name { get; set; }
            public List<ShopEntry> Entries { get; set; } = new List<ShopEntry>();
        }

        public class ShopEntry
        {
            public int Position { get; set; }
            public string Label { get; set; }
            public int BundleId { get; set; }
        }
    }
}
