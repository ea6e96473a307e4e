// Stand-in for the DaltavikGames SDK's IAP packages (Helpers.IAPPackages: Package, PackageItem and their list), own code.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DaltavikGames.Unity.Helpers.IAPPackages
{
    public class Package
    {
        public string Id { get; set; }

        public List<PackageItem> Items { get; set; } = new List<PackageItem>();
    }

    public class PackageItem
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public int Value { get; set; }

        public string GetRealValue()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class PackagesAndPromotions
    {
        public PackagesAndPromotions(List<Package> packages)
        {
            Packages = packages ?? new List<Package>();
        }

        public List<Package> Packages { get; }

        public Package GetPackageById(string id)
        {
            return Packages.FirstOrDefault(p => p.Id == id);
        }
    }
}
