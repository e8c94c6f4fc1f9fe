/*
 * Analytics event for a promo bundle bought through Unity IAP, with the player's coin and purchase
 * tallies.
 */
using UnityEngine.Purchasing;

public class PromoBundlePurchasedData : TransactionAnalyticsData
{
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public PromoBundlePurchasedData(Product product) : base(product)
    {
    }
}
