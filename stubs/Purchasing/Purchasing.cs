// Stand-in for Unity IAP (UnityEngine.Purchasing), the in-app billing library. Not the real
// library and no real store: products are the ones the game configures, with no prices (a store
// that is not there cannot know them), and every purchase is answered unpaid unless a test calls
// StandInStore.PayNextPurchase(). Answers come on a later frame, as a real store answers later.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreConfiguration { }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = string.Empty;
        public string localizedTitle { get; internal set; } = string.Empty;
        public string localizedDescription { get; internal set; } = string.Empty;
        public string isoCurrencyCode { get; internal set; } = string.Empty;
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            // Every product starts purchasable here, while the real library takes this from the
            // store's answer.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return products; } }

        public Product WithStoreSpecificID(string id) { return products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;
            public void SetPublicKey(string key) { publicKey = key; }
        }

        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The modules are not used here: every builder gets one Google Play configuration and no
        /// store behind it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            if (first == null) throw new ArgumentNullException("first");
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Only IGooglePlayConfiguration can be asked for here; the real builder also binds other
        /// stores' configurations, such as Apple's.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            if (googlePlay is T configuration) return configuration;
            throw new ArgumentException("No binding for configuration type " + typeof(T).Name);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers on a later frame, once the network is there (the real library keeps retrying
        // quietly while offline): OnInitialized with one price-less product per configured id.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            Product[] products = builder.definitions.Select(d => new Product(d)).ToArray();
            StandInStore.Driver.Later(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var controller = new StandInStoreController(listener, new ProductCollection(products));
                listener.OnInitialized(controller, controller);
            }, () => !EngineHost.Offline);
        }
    }

    sealed class StandInStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly ProductCollection collection;
        bool purchasing;

        public StandInStoreController(IStoreListener listener, ProductCollection collection)
        {
            this.listener = listener;
            this.collection = collection;
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogWarning("Trying to purchase null Product");
                return;
            }
            StandInStoreDriver store = StandInStore.Driver;
            store.requested.Add(product.definition.id);
            if (purchasing)
            {
                store.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!product.availableToPurchase || !collection.all.Contains(product))
            {
                store.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            purchasing = true;
            if (store.TakePayment())
            {
                string receipt = store.IssueReceipt(product.definition.id);
                store.Later(() =>
                {
                    purchasing = false;
                    product.receipt = receipt;
                    // The returned result is dropped, so a Pending answer is never delivered
                    // again; the real library delivers pending purchases again until they are
                    // confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
            else
            {
                store.Later(() =>
                {
                    purchasing = false;
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // Nothing was ever bought for real, so nothing is restored; the answer comes a frame later.
        public void RestoreTransactions(Action<bool> callback)
        {
            StandInStore.Driver.Later(() => callback(true));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
