// Stand-in for Unity IAP (UnityEngine.Purchasing): no store can be reached, so initialization succeeds with
// exactly the products the builder was given and every purchase fails as unpaid (PaymentDeclined).
// Test hook: set StoreStandIn.CompleteNextPurchase = true in a test to have the next InitiatePurchase
// complete (ProcessPurchase is called); it resets itself after that one purchase. No src or Host code sets it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        /// <summary>Test-only: the next purchase completes instead of failing; reset after use.</summary>
        public static bool CompleteNextPurchase;
    }

    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined, DuplicateTransaction }
    public enum InitializationFailureReason { }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule _instance;
        public static StandardPurchasingModule Instance() => _instance ??= new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (Products.Find(p => p.definition.id == id) == null)
                Products.Add(new Product(new ProductDefinition(id)));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
        public string id { get; }
        public string storeSpecificId { get; }
    }

    public class ProductMetadata
    {
        // No store answers, so no localized price is known.
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition d) { definition = d; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> _all;
        internal ProductCollection(List<Product> all) { _all = all; }
        public Product WithID(string id) => _all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new LocalStore(listener, builder.Products);
            listener.OnInitialized(store, store);
        }
    }

    class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static int _orders;
        readonly IStoreListener _listener;
        public ProductCollection products { get; }

        public LocalStore(IStoreListener listener, List<Product> all)
        {
            _listener = listener;
            products = new ProductCollection(new List<Product>(all));
        }

        public void InitiatePurchase(Product product)
        {
            if (!StoreStandIn.CompleteNextPurchase)
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            StoreStandIn.CompleteNextPurchase = false;
            product.transactionID = "GPA." + (++_orders).ToString("D4") + "-0000-0000-00000";
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        // Nothing is ever left pending.
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() => this is T ext ? ext : default;

        // Nothing was ever bought, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }
}
