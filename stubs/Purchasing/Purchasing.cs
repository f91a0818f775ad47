// Stand-in for Unity IAP (UnityEngine.Purchasing, an outside package, not in this repo). The store
// initializes at once with the configured products, each at the store's default local price.
// A purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined) unless a test's own code sets
// StandardPurchasingModule.paysForTests = true; then it is answered with ProcessPurchase.
// The Apple restore answers false (nothing restored).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Products are built from the ConfigurationBuilder's list, and the Store object answers the
    /// listener synchronously, from inside Initialize or InitiatePurchase.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(System.Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>Test switch: when true, purchases are paid; by default they are declined.</summary>
        public static bool paysForTests = false;

        /// <summary>The price every product gets (the store's local default; the config has none).</summary>
        public const string defaultPrice = "$0.99";

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// The type argument is dropped here, unlike Unity IAP, whose ProductDefinition keeps it in
        /// its type property.
        /// </summary>
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is purchasable here; in Unity IAP this flag comes from the store's
            // product data.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        Product[] m_all;

        public ProductCollection(Product[] all)
        {
            m_all = all;
        }

        public Product[] all { get { return m_all; } }

        public Product WithID(string id)
        {
            return System.Array.Find(m_all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers listener.OnInitialized at once with the configured products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] all = new Product[builder.products.Count];
            for (int i = 0; i < all.Length; i++)
                all[i] = new Product(builder.products[i], new ProductMetadata(StandardPurchasingModule.defaultPrice));
            Store store = new Store(listener, new ProductCollection(all));
            // OnInitialized runs before Initialize returns here, while Unity IAP calls back later,
            // once the store has answered.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: controller, extension provider and Apple extensions in one.</summary>
    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        IStoreListener m_listener;
        ProductCollection m_products;

        public Store(IStoreListener listener, ProductCollection products)
        {
            m_listener = listener;
            m_products = products;
        }

        public ProductCollection products { get { return m_products; } }

        public void InitiatePurchase(Product product)
        {
            if (StandardPurchasingModule.paysForTests)
            {
                System.Console.Out.WriteLine("[Purchase] " + product.definition.id + " paid");
                // The returned PurchaseProcessingResult is ignored here, so Pending has no effect;
                // Unity IAP keeps a pending purchase open until ConfirmPendingPurchase is called.
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                System.Console.Out.WriteLine("[Purchase] " + product.definition.id + " not paid (declined)");
                m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(System.Action<bool> callback)
        {
            System.Console.Out.WriteLine("[Purchase] restore: nothing to restore");
            callback(false);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // A namespace only reaches other assemblies through a type in it.
    class NamespaceMarker { }
}
