// Stand-in for Unity Purchasing's receipt validation (UnityEngine.Purchasing.Security) with no store keys: nothing validates (own code).
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Returns no bytes here, and AppleTangle does the same; the classes Unity generates return the
    /// store's key data.
    /// </summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public int purchaseState { get; }
        public string purchaseToken { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime subscriptionExpirationDate { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
    }

    public class CrossPlatformValidator
    {
        readonly byte[] googlePublicKey;
        readonly byte[] appleRootCert;
        readonly string appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.googlePublicKey = googlePublicKey;
            this.appleRootCert = appleRootCert;
            this.appBundleId = appBundleId;
        }

        /// <summary>
        /// Throws for every receipt, whatever it holds; Unity's validator returns the parsed
        /// receipts when a receipt checks out and throws only for ones that do not.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("no store keys (Google " + googlePublicKey.Length + " bytes, Apple "
                                           + appleRootCert.Length + " bytes) for " + appBundleId + ": receipt not accepted");
        }
    }
}
