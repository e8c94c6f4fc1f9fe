/*
 * Analytics event for a piggy bank purchase, built from the Unity IAP product, with coin and
 * player tallies.
 */
using UnityEngine.Purchasing;

public class PiggyBankPurchasedData : TransactionAnalyticsData
{
    public int coinsReceived;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public PiggyBankPurchasedData(Product product) : base(product)
    {
    }
}
