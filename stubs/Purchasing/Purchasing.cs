// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that answers unpaid: initialisation succeeds with the configured products at a placeholder price, every purchase fails; only a test's own BillingStandIn.DeliverForTest delivers one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public class ProductDefinition
    {
        public string id { get; private set; }

        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }

        public ProductMetadata(string priceString, string currencyCode)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        public Product WithID(string id)
        {
            foreach (Product p in products) if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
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

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IPurchasingModule { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IAmazonExtensions : IStoreExtension
    {
        string amazonUserId { get; }
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> ordered = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            foreach (ProductDefinition d in ordered) if (d.id == id) return this;
            ordered.Add(new ProductDefinition(id));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)BillingStandIn.Store;
        }

        internal List<ProductDefinition> Ordered { get { return ordered; } }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            BillingStandIn.Initialize(listener, builder);
        }
    }

    /// <summary>
    /// The billing stand-in behind UnityPurchasing: no store, no money. Initialisation succeeds on the next frame with
    /// the configured products at the placeholder price "--"; InitiatePurchase always ends in OnPurchaseFailed
    /// (PaymentDeclined) on the next frame; Apple restore answers false.
    /// Test hook: <see cref="DeliverForTest"/> is the only way a purchase reaches IStoreListener.ProcessPurchase.
    /// </summary>
    public static class BillingStandIn
    {
        public const string PlaceholderPrice = "--";

        internal static readonly StoreStandIn Store = new StoreStandIn();

        static BillingStandIn()
        {
            EngineLoop.onReset += delegate
            {
                Store.listener = null;
                Store.collection = new ProductCollection(new List<Product>());
            };
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            NextFrame.Post(delegate
            {
                if (builder.Ordered.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                List<Product> products = new List<Product>();
                foreach (ProductDefinition d in builder.Ordered)
                {
                    Product p = new Product(d, new ProductMetadata(PlaceholderPrice, "XXX"));
                    p.availableToPurchase = true;
                    products.Add(p);
                }
                Store.listener = listener;
                Store.collection = new ProductCollection(products);
                listener.OnInitialized(Store, Store);
            });
        }

        /// <summary>
        /// For tests only: hands a purchase of that product to the listener's ProcessPurchase, now, with an unsigned
        /// receipt in Unity IAP's unified format (Store "BillingStandIn", Payload {json, signature:""}).
        /// The game's own receipt validation still runs on it (and refuses it, since no key exists).
        /// Throws when the store is not initialised or the product was not configured.
        /// </summary>
        public static PurchaseProcessingResult DeliverForTest(string productId)
        {
            if (Store.listener == null) throw new InvalidOperationException("BillingStandIn: UnityPurchasing is not initialised.");
            Product product = Store.collection.WithID(productId);
            if (product == null) throw new ArgumentException("BillingStandIn: no such product: " + productId);

            string transaction = "TEST." + Guid.NewGuid().ToString("N");
            string json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transaction },
                { "packageName", Application.bundleIdentifier },
                { "productId", productId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", transaction }
            });
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object> { { "json", json }, { "signature", "" } });
            product.transactionID = transaction;
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Store", "BillingStandIn" }, { "TransactionID", transaction }, { "Payload", payload }
            });
            return Store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        internal class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions, IAmazonExtensions, IAppleConfiguration
        {
            internal IStoreListener listener;
            internal ProductCollection collection = new ProductCollection(new List<Product>());

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(Product product)
            {
                IStoreListener l = listener;
                if (l == null || product == null) return;
                NextFrame.Post(delegate { l.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                if (callback != null) NextFrame.Post(delegate { callback(false); });
            }

            public string amazonUserId { get { return string.Empty; } }
            public string appReceipt { get { return string.Empty; } }
        }
    }
}
