// Stand-in for Unity IAP (UnityEngine.Purchasing): store set-up, the listener and controller
// interfaces, and the stand-in store itself (StoreStandIn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; }

        /// <summary>
        /// Null when no product has this id.
        /// </summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Stand-in only: the stand-in store has no catalogue of its own, so the game's product data
        /// gives the price it answers with: the price string as given (e.g. "$0.99"), its number as
        /// the decimal price and USD as the currency.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, string priceString)
        {
            decimal price = decimal.Parse(new string(priceString.Where(c => char.IsDigit(c) || c == '.').ToArray()), CultureInfo.InvariantCulture);
            products.Add(new Product(new ProductDefinition(id, type), new ProductMetadata(priceString, "USD", price)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The stand-in store is ready at once.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn store = new StoreStandIn(listener, builder.products.ToArray());
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The stand-in store. Nobody pays here: every purchase fails with PurchasingUnavailable and a
    /// restore finds nothing, unless a test has called SucceedNextPurchase. A product bought that
    /// way gets a transaction id and receipt; non-consumables stay owned and are restored.
    /// </summary>
    public class StoreStandIn : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        static readonly HashSet<string> _succeedNext = new HashSet<string>();
        static int _transactionCount;

        static StoreStandIn()
        {
            Player.OnReset += () =>
            {
                _succeedNext.Clear();
                _transactionCount = 0;
            };
        }

        /// <summary>
        /// For tests only: the next purchase of this product is paid and succeeds. Cleared by
        /// Player.Reset.
        /// </summary>
        public static void SucceedNextPurchase(string productId)
        {
            _succeedNext.Add(productId);
        }

        readonly IStoreListener _listener;

        internal StoreStandIn(IStoreListener listener, Product[] products)
        {
            _listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null || !_succeedNext.Remove(productId))
            {
                Debug.Log("Store stand-in: purchase of " + productId + " unpaid");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }

            product.transactionID = "standin." + (++_transactionCount);
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + productId + "\"}";
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>
        /// Delivers the owned non-consumables again; succeeds only if there was one.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Product[] owned = products.all.Where(p => p.hasReceipt && p.definition.type != ProductType.Consumable).ToArray();
            foreach (Product product in owned)
            {
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            callback(owned.Length > 0);
        }
    }
}
