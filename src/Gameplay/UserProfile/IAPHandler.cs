/*
 * Connects Unity Purchasing to the game's EventManager. On Start it registers product ids with a
 * configuration builder, creates a receipt validator and starts asynchronous store initialization,
 * with itself as the listener. When the store reports success, it keeps the controller and Apple
 * extensions, logs the catalog, and only then subscribes to SyncIapInfo lookups and EvIapPurchase
 * requests. A purchase request sets one in-progress flag that blocks further requests until
 * ProcessPurchase or OnPurchaseFailed clears it. Results go back out as EvIapPurchased, with a
 * Google purchase token when one was found, or as EvIapFailed.
 */
using System;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Assets.Scripts.Gameplay.UserProfile
{
    public class IAPHandler : MonoBehaviour,IStoreListener {
        /// <summary>
        /// Product descriptors with ids and icons. Initialize registers the ids from
        /// googleProducts, while FindProduct reads googleProducts on Android and appleProducts on
        /// every other platform.
        /// </summary>
        public ProductDesc[] googleProducts;
        public ProductDesc[] appleProducts;
        
        private IStoreController storeController; // The Unity Purchasing system.
        private IAppleExtensions appleExtensions;
        /// <summary>
        /// True only on Android with the Google Play store; together with the Apple platforms it
        /// decides in ProcessPurchase whether a receipt goes through the validator.
        /// </summary>
        private bool isGooglePlayStoreSelected;

        /// <summary>
        /// Lets only one purchase run at a time. OnIapPurchase sets it, and it is cleared by
        /// ProcessPurchase, OnPurchaseFailed or any branch in OnIapPurchase that does not reach
        /// InitiatePurchase.
        /// </summary>
        private bool purchaseInProgress;
        private CrossPlatformValidator validator;

        public void Start()
        {
            Initialize();
        }
        
        /// <summary>
        /// Subscriptions are made only in OnInitialized, so they are removed only when
        /// IsInitialized shows that step ran.
        /// </summary>
        public void OnDestroy()
        {
            if (IsInitialized())
            {
                EventManager.Unsubscribe<SyncIapInfo>(OnSyncIapInfo);
                EventManager.Unsubscribe<EvIapPurchase>(OnIapPurchase);
            }
        }

        /// <summary>
        /// Returns at once when already initialized, so repeated calls don't rebuild the
        /// configuration; the result arrives later through OnInitialized or OnInitializeFailed.
        /// </summary>
        public void Initialize () {
            if (IsInitialized()) {
                return;
            }
        
            var standardPurchasingModule = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(standardPurchasingModule);
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            
            // Worked out here, before any purchase can arrive, because ProcessPurchase reads it
            // for every transaction.
            isGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && standardPurchasingModule.androidStore == AndroidStore.GooglePlay;
        
 
            foreach (var product in googleProducts)
            {
                builder.AddProduct(product.id,ProductType.Consumable);
            }

            // Built from the tangle data and the application identifier; Validate throws
            // IAPSecurityException in ProcessPurchase for receipts it rejects.
            validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        
            UnityPurchasing.Initialize (this, builder);
        }
    
        /// <summary>
        /// Store callback on success. Subscribing last means no SyncIapInfo or EvIapPurchase event
        /// is handled before storeController exists, so those handlers can use it.
        /// </summary>
        public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
            storeController = controller;
            appleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Deferred purchases only reach OnDeferred, which logs the product id and broadcasts
            // nothing.
            appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
            
            Debug.Log("IAPHandler: available items:");
            foreach (var item in controller.products.all) {
                if (item.availableToPurchase) {
                    Debug.Log(string.Join(" - ",
                        new[] {
                            item.metadata.localizedTitle,
                            item.metadata.localizedDescription,
                            item.metadata.isoCurrencyCode,
                            item.metadata.localizedPrice.ToString(),
                            item.metadata.localizedPriceString,
                            item.transactionID,
                            item.receipt
                        }));
                }
            }

            LogProductDefinitions();
            EventManager.Subscribe<SyncIapInfo>(OnSyncIapInfo);
            EventManager.Subscribe<EvIapPurchase>(OnIapPurchase);
        }

        /// <summary>
        /// Both fields are assigned only in OnInitialized, so this is true only after
        /// initialization has succeeded.
        /// </summary>
        private bool IsInitialized () {
            return storeController != null && appleExtensions != null;
        }
        
         /// <summary>
         /// Store callback for each completed transaction. The in-progress flag is cleared first.
         /// On Google Play and Apple platforms the receipt is validated, and a rejected receipt is
         /// logged and answered with Complete without broadcasting. Other platforms skip
         /// validation.
         /// </summary>
         public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
             Debug.Log("IAPHandler: purchase OK: " + e.purchasedProduct.definition.id);
             Debug.Log("IAPHandler: receipt: " + e.purchasedProduct.receipt);

             purchaseInProgress = false;

             // Stays empty unless a Google Play receipt supplies a token; for example, on iOS the
             // broadcast token is empty.
             var purchaseToken = string.Empty;
             
             if (isGooglePlayStoreSelected ||
                 Application.platform == RuntimePlatform.IPhonePlayer ||
                 Application.platform == RuntimePlatform.OSXPlayer ||
                 Application.platform == RuntimePlatform.tvOS) 
             {
                 try {
                     var result = validator.Validate(e.purchasedProduct.receipt);
                     Debug.Log("IAPHandler: receipt is valid.");
                     // Validate can return several receipts; the token comes from the last
                     // GooglePlayReceipt in the loop.
                     foreach (IPurchaseReceipt receipt in result) {
                         Debug.Log(receipt.productID);
                         Debug.Log(receipt.purchaseDate);
                         Debug.Log(receipt.transactionID);
 
                         GooglePlayReceipt google = receipt as GooglePlayReceipt;
                         if (null != google) {
                             Debug.Log(google.purchaseState);
                             Debug.Log(google.purchaseToken);
                             purchaseToken = google.purchaseToken;
                         }
 
                         AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
                         if (null != apple) {
                             Debug.Log(apple.originalTransactionIdentifier);
                             Debug.Log(apple.subscriptionExpirationDate);
                             Debug.Log(apple.cancellationDate);
                             Debug.Log(apple.quantity);
                         }
                     }
                 } catch (IAPSecurityException ex) {
                     Debug.LogErrorFormat("IAPHandler: invalid receipt, not unlocking content GenericValidationException Message: {0}, Type {1}, Source {2}, StackTrace {3} ",ex.Message, ex.GetType(),ex.Source,ex.StackTrace);
                     return PurchaseProcessingResult.Complete;
                 }
             }
             
             LogUtils.LogInfo($"IAPHandler: Payload purchase token {purchaseToken}");
             
             // The only place EvIapPurchased is broadcast, so listeners never see a purchase whose
             // receipt failed validation.
             EventManager.Broadcast(new EvIapPurchased(e.purchasedProduct, purchaseToken));
             return PurchaseProcessingResult.Complete;
         }
     
        /// <summary>
        /// Sends the failure reason as its enum name inside EvIapFailed and releases the purchase
        /// lock.
        /// </summary>
        public void OnPurchaseFailed (Product item, PurchaseFailureReason r) {
            Debug.Log("IAPHandler: purchase failed: " + item.definition.id);
            Debug.Log(r);
            
            EventManager.Broadcast(new EvIapFailed(item, r.ToString()));
            purchaseInProgress = false;
        }
        
        /// <summary>
        /// Only logs. Because OnInitialized never runs, no purchase or sync events are subscribed
        /// to after this.
        /// </summary>
        public void OnInitializeFailed (InitializationFailureReason error) {
            Debug.Log("IAPHandler: billing failed to initialize!");
            switch (error) {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("IAPHandler: is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.Log("IAPHandler: billing disabled");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.Log("IAPHandler: no products available for purchase!");
                    break;
            }
        }
        
        private static void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// Synchronous lookup filled in place: the caller creates SyncIapInfo with a sku, and this
        /// sets product from the store and sprite from the matching descriptor.
        /// </summary>
        private void OnSyncIapInfo(SyncIapInfo ev)
        {
            ev.product = storeController.products.WithID(ev.skuId);
            var productDesc =  FindProduct(ev.skuId);
            ev.sprite = productDesc.icon;
        }

        /// <summary>
        /// Picks the descriptor array by platform; when no id matches, it logs an error and returns
        /// default.
        /// </summary>
        private ProductDesc FindProduct(string skuId)
        {
            var products = Application.platform == RuntimePlatform.Android ? googleProducts : appleProducts; 
            var index = products.IndexOf(x=>x.id == skuId);
            if (index != -1)
                return products[index];
            
            Debug.LogErrorFormat("Product not found {0}",skuId);
            return default;
        }
        
        /// <summary>
        /// The flag is set before the try, so each failure branch must reset it. Only the
        /// InitiatePurchase path leaves it set, and a store callback clears it later.
        /// </summary>
        void OnIapPurchase(EvIapPurchase ev) 
        {
            if (purchaseInProgress)
            {
                Debug.Log("IAPHandler: another purchase in progress");
                return;
            }

            purchaseInProgress = true;
            
            try {
                if (IsInitialized()) {
                    // WithID returns null for an id the store doesn't know, which the next check
                    // handles together with products that are unavailable.
                    var product = storeController.products.WithID(ev.skuId);

                    if (null!=product && product.availableToPurchase) {
                        Debug.LogFormat("IAPHandler: purchasing product asychronously: '{0}'", product.definition.id);
                        storeController.InitiatePurchase(product);
                    }
                    else {
                        Debug.Log("IAPHandler: product either is not found or is not available for purchase");
                        purchaseInProgress = false;
                    }
                }
                else {
                    Debug.Log("IAPHandler: not initialized.");
                    purchaseInProgress = false;
                }
            }
            catch (Exception e) {
                Debug.Log("IAPHandler: exception during purchase. " + e);
                purchaseInProgress = false;
            }
        }

        /// <summary>
        /// Logs each definition's id, store-specific id, type and enabled state; it reads
        /// storeController, so it is called from OnInitialized.
        /// </summary>
        void LogProductDefinitions () {
            var products = storeController.products.all;
            foreach (var item in products)
            {
                Debug.Log(string.Format("id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n",
                    item.definition.id,
                    item.definition.storeSpecificId,
                    item.definition.type.ToString(),
                    item.definition.enabled ? "enabled" : "disabled"));
            }
        }
    }

    /// <summary>
    /// Request event handled by OnIapPurchase; skuId is looked up with
    /// storeController.products.WithID.
    /// </summary>
    public struct EvIapPurchase
    {
        public readonly string skuId;
        
        public EvIapPurchase(string skuId)
        {
            this.skuId = skuId;
        }
    }

    /// <summary>
    /// token holds the Google Play purchase token, or an empty string when no Google receipt was
    /// read.
    /// </summary>
    public struct EvIapPurchased
    {
        public readonly Product product;
        public readonly string token;
        
        public EvIapPurchased(Product product, string token)
        {
            this.product = product;
            this.token = token;
        }
    }

    public struct EvIapRestored
    {
        public readonly string skuId;
        public readonly string transactionId;
        public readonly string purchaseDate;
        
        public EvIapRestored(string skuId, string transactionId, string purchaseDate)
        {
            this.skuId = skuId;
            this.transactionId = transactionId;
            this.purchaseDate = purchaseDate;
        }
    }

    /// <summary>
    /// error is the PurchaseFailureReason converted to its name.
    /// </summary>
    public struct EvIapFailed
    {
        public readonly Product product;
        public readonly string error;

        public EvIapFailed(Product product, string error)
        {
            this.product = product;
            this.error = error;
        }
    }

    /// <summary>
    /// A class rather than a struct, so the product and sprite that OnSyncIapInfo writes are
    /// visible on the same instance the caller passed in.
    /// </summary>
    public class SyncIapInfo
    {
        public readonly string skuId;
        public Product product;
        public Sprite sprite;

        public SyncIapInfo(string skuId)
        {
            this.skuId = skuId;
        }
    }
}
