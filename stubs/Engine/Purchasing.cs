// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid; a purchase fails as declined unless a test sets StandardPurchasingModule.testPurchaseSucceeds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public class StandardPurchasingModule
    {
        /// <summary>Stand-in hook for tests only: when true, a purchase completes with a fake receipt.</summary>
        public static bool testPurchaseSucceeds;
        /// <summary>Stand-in hook for tests only: the product ids whose pending purchase was confirmed (consumed), in order.</summary>
        public static readonly List<string> testConfirmed = new List<string>();
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition d) { definition = d; }
        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> l) { list = l; }
        public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new Product(new ProductDefinition(id, type))); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store initialises on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new Controller(listener, builder.products);
            // Initialisation here always succeeds on the next frame, so OnInitializeFailed is
            // never called; Unity IAP calls it when purchasing is unavailable or no products can
            // be fetched.
            EngineLoop.Later(() => listener.OnInitialized(controller, new Extensions()));
        }

        sealed class Extensions : IExtensionProvider { }

        sealed class Controller : IStoreController
        {
            readonly IStoreListener listener;
            internal Controller(IStoreListener l, List<Product> p) { listener = l; products = new ProductCollection(p); }
            public ProductCollection products { get; private set; }

            // Answers on the next frame: declined, unless a test asked for a completed purchase.
            public void InitiatePurchase(Product product)
            {
                EngineLoop.Later(() =>
                {
                    if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                    if (!StandardPurchasingModule.testPurchaseSucceeds) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    var tx = "TEST." + Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + tx + "\",\"Payload\":\"{\\\"productId\\\":\\\"" + product.definition.id + "\\\"}\"}";
                    // The result of ProcessPurchase is ignored, so returning Pending leaves
                    // nothing open here; in Unity IAP a pending purchase stays unfinished until
                    // ConfirmPendingPurchase and is delivered again on a later initialisation.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
            public void ConfirmPendingPurchase(Product product) { if (product != null) StandardPurchasingModule.testConfirmed.Add(product.definition.id); }
        }
    }
}
