// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing stand-in. Initialize answers on a later
// frame with a store controller holding the configured products; every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined) unless a test has set StandInBilling.PayNextPurchase.
using System;
using System.Collections.Generic;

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

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>
    /// Unity IAP's IStoreController also has ConfirmPendingPurchase, FetchAdditionalProducts and
    /// InitiatePurchase overloads that take a Product or a payload. This one has only products and
    /// InitiatePurchase by id.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        string GetTransactionReceiptForProduct(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    /// <summary>
    /// Only definition, receipt and transactionID exist here; Unity IAP's Product also carries
    /// metadata, availableToPurchase and hasReceipt.
    /// </summary>
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            all.AddRange(products);
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.definitions)
            {
                products.Add(new Product(d));
            }
            StandInBilling.Later(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StandInStore(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }
    }

    // Stand-in specific: the switch a test sets to have the next purchase paid, and the frame queue.
    public static class StandInBilling
    {
        // Only a test's own call may set this; it is cleared by the purchase that uses it.
        public static bool PayNextPurchase;

        static readonly List<Action> pending = new List<Action>();

        internal static void Later(Action action)
        {
            StandInLibs.CheckForReset();
            pending.Add(action);
            EngineLoop.OnFrame -= RunPending;
            EngineLoop.OnFrame += RunPending;
        }

        static void RunPending()
        {
            StandInLibs.CheckForReset();
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action a in due)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }

        internal static void DropPending()
        {
            pending.Clear();
        }
    }

    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly ProductCollection productCollection;
        Action<Product> deferredListener;

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            productCollection = products;
        }

        public ProductCollection products
        {
            get { return productCollection; }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = productCollection.WithID(productId);
            if (product == null)
            {
                StandInBilling.Later(() => listener.OnPurchaseFailed(
                    new Product(new ProductDefinition(productId, ProductType.Consumable)),
                    PurchaseFailureReason.ProductUnavailable));
                return;
            }
            bool pay = StandInBilling.PayNextPurchase;
            StandInBilling.PayNextPurchase = false;
            StandInBilling.Later(() =>
            {
                if (!pay)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID +
                    "\",\"Payload\":\"\"}";
                // The returned PurchaseProcessingResult is ignored, so Pending leaves nothing open
                // here. Unity IAP keeps such a transaction unfinished until ConfirmPendingPurchase
                // and delivers it again later.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ext ? ext : default(T);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            // The callback is stored but never called here. Unity IAP calls it on Apple platforms
            // when a purchase is deferred, such as one awaiting parental approval.
            deferredListener = callback;
        }

        public string GetTransactionReceiptForProduct(Product product)
        {
            return product != null ? product.receipt : null;
        }
    }
}
