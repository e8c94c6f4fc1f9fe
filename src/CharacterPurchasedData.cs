/*
 * Payload for a bought character. The store Product goes to the TransactionAnalyticsData base, and
 * the public fields describe the purchase.
 */
using UnityEngine.Purchasing;

public class CharacterPurchasedData : TransactionAnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public bool isTrial;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;

    public CharacterPurchasedData(Product product) : base(product)
    {
    }
}
