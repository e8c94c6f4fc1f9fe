/*
 * Payload for a bought coin bundle. The Product goes to the TransactionAnalyticsData base, and the
 * public fields describe the purchase.
 */
using UnityEngine.Purchasing;

public class CoinBundlePurchasedData : TransactionAnalyticsData
{
    public int coinsReceived;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public CoinBundlePurchasedData(Product product) : base(product)
    {
    }
}
