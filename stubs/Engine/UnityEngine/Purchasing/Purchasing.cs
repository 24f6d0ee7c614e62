// Stand-in for Unity IAP's types (UnityEngine.Purchasing): products, the store listener and controller, set-up.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is defined here, while Unity IAP's ProductType also has NonConsumable and
    /// Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string receipt;
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_all = new List<Product>();

        public Product WithID(string id)
        {
            return m_all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            // The module argument is ignored in this stub, while Unity IAP builds its
            // configuration for the module it is given.
            return new ConfigurationBuilder();
        }

        // An id added twice is kept once.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!m_products.Exists(p => p.id == id))
            {
                m_products.Add(new ProductDefinition { id = id });
            }
            return this;
        }
    }
}
