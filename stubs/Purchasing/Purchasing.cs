// Stand-in for Unity Purchasing's product and store-listener types (UnityEngine.Purchasing), own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    /// <summary>
    /// Only two of Unity's reasons; the real enum also has UserCancelled, DuplicateTransaction and
    /// others.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum AndroidStore
    {
        NotSpecified,
        GooglePlay
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
        public bool enabled => true;
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, because enabled is fixed to true; in Unity the store sets this, and it
        /// is false for products the store does not return.
        /// </summary>
        public bool availableToPurchase => definition.enabled;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all => (Product[])products.Clone();

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }
}
