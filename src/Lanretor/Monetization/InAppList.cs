using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Monetization
{
    /// <summary>
    /// The shop's products: coin packs, promo bundles, the piggy bank and the coin doubler.
    /// </summary>
    public class InAppList : ScriptableObject
    {
        public List<InAppData> coinPacks = new List<InAppData>();
        public List<InAppData> promoBundles = new List<InAppData>();
        public InAppData piggyBankInApp;
        public InAppData coinMultInApp;

        public IEnumerable<InAppData> GetInAppList()
        {
            return coinPacks;
        }

        public IEnumerable<InAppData> GetPromoBundleInAppList()
        {
            return promoBundles;
        }

        /// <summary>
        /// The coin pack with this product id, or null.
        /// </summary>
        public InAppData GetInAppDataForProductId(string productId)
        {
            return coinPacks.Find(d => d.productID == productId);
        }

        /// <summary>
        /// The promo bundle with this product id, or null.
        /// </summary>
        public InAppData GetPromoBundleInAppDataForProductId(string productId)
        {
            return promoBundles.Find(d => d.productID == productId);
        }
    }
}
