/*
 * Analytics payload for a skin bought with real money; the store Product goes to the base class,
 * which builds the transaction events.
 */
using UnityEngine.Purchasing;

public class SkinPurchasedData : TransactionAnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public bool isTrial;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public SkinPurchasedData(Product product) : base(product)
    {
    }
}
