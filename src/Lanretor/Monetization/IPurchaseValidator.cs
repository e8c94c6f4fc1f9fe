using System;
using UnityEngine.Purchasing;

namespace Lanretor.Monetization
{
    /// <summary>
    /// Checks the receipt of a purchased or restored product before PurchaseManager reports it.
    /// </summary>
    public interface IPurchaseValidator
    {
        /// <summary>
        /// Calls back once, now or later, with the result for the product's receipt.
        /// </summary>
        void ValidatePurchase(Product product, Action<ValidationResult> callback);
    }
}
