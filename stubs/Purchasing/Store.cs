// Stand-in for Unity Purchasing's store set-up and local store (StandardPurchasingModule, ConfigurationBuilder, UnityPurchasing), own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        public AndroidStore androidStore => AndroidStore.GooglePlay;
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        internal IEnumerable<ProductDefinition> Products => definitions;

        public T Configure<T>()
        {
            return googlePlay is T configuration ? configuration : default;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }

        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            string publicKey;

            public void SetPublicKey(string key)
            {
                publicKey = key;
            }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls the listener before returning, and gives every product price 0 in USD with its id
        /// as title; Unity answers asynchronously, with the store's own prices and titles.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products.Select(d => new Product(d, new ProductMetadata
            {
                localizedTitle = d.id,
                localizedDescription = d.id,
                isoCurrencyCode = "USD",
                localizedPrice = 0m,
                localizedPriceString = "$0.00"
            })).ToList();
            Debug.Log("UnityPurchasing.Initialize products=" + products.Count);
            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(new LocalStore(listener, products), new LocalExtensions());
        }

        class LocalStore : IStoreController
        {
            readonly IStoreListener listener;

            public LocalStore(IStoreListener listener, IEnumerable<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            /// <summary>
            /// Never completes a purchase: a listed product always fails as PaymentDeclined, so
            /// ProcessPurchase is never called, whereas Unity calls it after the store takes the
            /// payment.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                Debug.Log("UnityPurchasing: payment declined for " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        class LocalExtensions : IExtensionProvider, IAppleExtensions
        {
            Action<Product> deferredListener;

            public T GetExtension<T>()
            {
                return this is T extension ? extension : default;
            }

            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
                deferredListener = callback;
            }
        }
    }
}
