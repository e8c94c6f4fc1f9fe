using System;
using Lanretor.UI;
using Lanretor.Util;
using UnityEngine.Purchasing;

namespace Lanretor.Monetization
{
    /// <summary>
    /// Wraps the store: registers the products of the in-app lists, starts purchases and restores,
    /// and reports each store answer through its events; purchased and restored products are
    /// reported only after the Validator has checked their receipt.
    /// </summary>
    public class PurchaseManager : SingletonBehaviour<PurchaseManager>, IStoreListener
    {
        public InAppList inAppList;
        public CharacterInappList characterInappList;

        public IPurchaseValidator Validator { get; set; }

        public event Action<PurchaseManager, Product, ValidationResult> PurchaseCompleted;
        public event Action<PurchaseManager, Product, PurchaseFailureReason> PurchaseFailed;
        public event Action<PurchaseManager, Product, ValidationResult> RestoreCompleted;
        public event Action<bool, ValidationResult> RestoreFinished;

        IStoreController _controller;
        IExtensionProvider _extensions;
        bool _isRestoring;

        void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (InAppData data in inAppList.GetInAppList())
            {
                builder.AddProduct(data.productID, ProductType.Consumable, data.priceString);
            }
            foreach (InAppData data in inAppList.GetPromoBundleInAppList())
            {
                builder.AddProduct(data.productID, ProductType.Consumable, data.priceString);
            }
            builder.AddProduct(inAppList.piggyBankInApp.productID, ProductType.Consumable, inAppList.piggyBankInApp.priceString);
            builder.AddProduct(inAppList.coinMultInApp.productID, ProductType.NonConsumable, inAppList.coinMultInApp.priceString);
            foreach (CharacterInAppData data in characterInappList.characterInApps)
            {
                builder.AddProduct(data.productID, ProductType.NonConsumable, data.priceString);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
        }

        /// <summary>
        /// The store's product, or null if unknown or the store is not ready yet.
        /// </summary>
        Product ProductForId(string productId)
        {
            return _controller?.products.WithID(productId);
        }

        /// <summary>
        /// The store's localized price, or null if the store does not know the product.
        /// </summary>
        public string GetPriceForProductId(string productId)
        {
            return ProductForId(productId)?.metadata.localizedPriceString;
        }

        public string GetCurrencyCodeForProductId(string productId)
        {
            return ProductForId(productId)?.metadata.isoCurrencyCode;
        }

        public decimal GetDecimalPriceForProductId(string productId)
        {
            Product product = ProductForId(productId);
            return product == null ? 0m : product.metadata.localizedPrice;
        }

        public bool CheckIfItemOwned(string productId)
        {
            Product product = ProductForId(productId);
            return product != null && product.hasReceipt;
        }

        public void Purchase(string productId)
        {
            _controller.InitiatePurchase(productId);
        }

        /// <summary>
        /// Reports an owned product again through RestoreCompleted.
        /// </summary>
        public void RestoreSingleItem(string productId)
        {
            Product product = ProductForId(productId);
            Validate(product, result => RestoreCompleted?.Invoke(this, product, result));
        }

        /// <summary>
        /// Asks the store for every owned product: each comes through RestoreCompleted, then
        /// RestoreFinished tells whether the restore succeeded.
        /// </summary>
        public void RestoreAndroidPurchases()
        {
            _isRestoring = true;
            _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(success =>
            {
                _isRestoring = false;
                RestoreFinished?.Invoke(success, success ? ValidationResult.Success : ValidationResult.Unknown);
            });
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            bool isRestore = _isRestoring;
            Validate(product, result =>
            {
                if (isRestore)
                {
                    RestoreCompleted?.Invoke(this, product, result);
                }
                else
                {
                    PurchaseCompleted?.Invoke(this, product, result);
                }
            });
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            PurchaseFailed?.Invoke(this, product, reason);
        }

        /// <summary>
        /// Without a validator a receipt counts as not validated.
        /// </summary>
        void Validate(Product product, Action<ValidationResult> callback)
        {
            if (Validator == null)
            {
                callback(ValidationResult.NotValidated);
            }
            else
            {
                Validator.ValidatePurchase(product, callback);
            }
        }
    }
}
