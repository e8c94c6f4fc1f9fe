/*
 * Payload for a bought coin doubler; the store Product goes to the TransactionAnalyticsData base.
 */
using UnityEngine.Purchasing;

public class CoinDoublerPurchasedData : TransactionAnalyticsData
{
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public CoinDoublerPurchasedData(Product product) : base(product)
    {
    }
}
