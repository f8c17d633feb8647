// Stand-in for Unity IAP, UnityEngine.Purchasing (billing): answers unpaid.
// UnityPurchasing.Initialize answers OnInitialized with a store holding the configured
// products (available, no receipt), or OnInitializeFailed(NoProductsAvailable) when none were
// configured. Every purchase the code starts answers OnPurchaseFailed(PaymentDeclined); nothing
// is ever paid. Only a test's own call to PurchasingTestHooks (below) makes a purchase succeed.
// Callbacks run synchronously, inside the call that asks for them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    /// A product as configured: equal to another with the same id.
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as ProductDefinition;
            return other != null && other.id == id;
        }

        public override int GetHashCode() { return id == null ? 0 : id.GetHashCode(); }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("", definition.id, "", "USD", 0m);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> products_ = new List<Product>();

        internal void Add(Product product) { products_.Add(product); }

        /// The product with this id, or null.
        public Product WithID(string id) { return products_.FirstOrDefault(p => p.definition.id == id); }

        public Product WithStoreSpecificID(string id) { return products_.FirstOrDefault(p => p.definition.storeSpecificId == id); }

        public Product[] all { get { return products_.ToArray(); } }

        public HashSet<Product> set { get { return new HashSet<Product>(products_); } }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    /// The store's platform extensions; the stand-in offers none.
    public interface IExtensionProvider { }

    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> products_ = new HashSet<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products { get { return products_; } }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products_.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance_ = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance_; }
    }

    public static class UnityPurchasing
    {
        /// Answers the listener at once: OnInitialized with the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when there are none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            if (builder == null || builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var store = new UnpaidStore(listener, builder.products);
            PurchasingTestHooks.current_ = store;
            listener.OnInitialized(store, store);
        }
    }

    /// The store behind IStoreController: lists products, never takes payment.
    sealed class UnpaidStore : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener_;
        readonly ProductCollection products_ = new ProductCollection();
        internal readonly List<Product> pending_ = new List<Product>();
        internal bool approveNext_;
        internal string approveNextReceipt_;

        public UnpaidStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            listener_ = listener;
            foreach (ProductDefinition d in definitions) products_.Add(new Product(d));
        }

        public ProductCollection products { get { return products_; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null || products_.WithID(product.definition.id) == null)
            {
                listener_.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (approveNext_)
            {
                approveNext_ = false;
                Deliver(product, approveNextReceipt_);
                return;
            }
            listener_.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products_.WithID(productId);
            if (product == null)
            {
                listener_.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            InitiatePurchase(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null) pending_.Remove(product);
        }

        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            if (additionalProducts != null)
                foreach (ProductDefinition d in additionalProducts)
                    if (products_.WithID(d.id) == null) products_.Add(new Product(d));
            if (successCallback != null) successCallback();
        }

        /// Hands a paid purchase to the listener, as a store does once the user has paid.
        internal PurchaseProcessingResult Deliver(Product product, string receipt)
        {
            string transactionId = Guid.NewGuid().ToString("N");
            product.transactionID = transactionId;
            product.receipt = receipt ?? DefaultReceipt(product.definition.id, transactionId);
            PurchaseProcessingResult result = listener_.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Pending && !pending_.Contains(product)) pending_.Add(product);
            return result;
        }

        /// A receipt in Unity IAP's wrapper shape {Store, TransactionID, Payload}, its payload in
        /// the Google Play shape {json, signature} that the project's store code reads.
        static string DefaultReceipt(string productId, string transactionId)
        {
            string json = "{\"orderId\":\"" + transactionId + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0,\"purchaseToken\":\"" + transactionId + "\"}";
            string payload = "{\"json\":\"" + Escape(json) + "\",\"signature\":\"\"}";
            return "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + Escape(payload) + "\"}";
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\"", "\\\""); }
    }

    /// TEST ONLY. The one way a purchase succeeds: a test asks for it. Nothing in the game calls these.
    public static class PurchasingTestHooks
    {
        internal static UnpaidStore current_;

        /// TEST ONLY. The next purchase the code starts is paid: the store answers ProcessPurchase
        /// instead of OnPurchaseFailed. `receipt` replaces the default receipt when given.
        public static void ApproveNextPurchaseForTest(string receipt = null)
        {
            RequireStore();
            current_.approveNext_ = true;
            current_.approveNextReceipt_ = receipt;
        }

        /// TEST ONLY. The store reports a paid purchase of `productId` now (ProcessPurchase on the
        /// listener) and returns the listener's answer.
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId, string receipt = null)
        {
            RequireStore();
            Product product = current_.products.WithID(productId);
            if (product == null) throw new ArgumentException("No such product in the store: " + productId);
            return current_.Deliver(product, receipt);
        }

        /// TEST ONLY. Ids of paid products the listener answered Pending for and has not confirmed.
        public static string[] PendingPurchasesForTest()
        {
            return current_ == null ? new string[0] : current_.pending_.Select(p => p.definition.id).ToArray();
        }

        /// TEST ONLY. Forgets the initialized store.
        public static void ResetForTest() { current_ = null; }

        static void RequireStore()
        {
            if (current_ == null) throw new InvalidOperationException("UnityPurchasing.Initialize has not answered OnInitialized yet.");
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    /// A store module given to ConfigurationBuilder.Instance.
    public interface IPurchasingModule { }
}
