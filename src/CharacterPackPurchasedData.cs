/*
 * Payload for a bought character pack. The store Product goes to the TransactionAnalyticsData
 * base, and the public fields, skinIDs included, carry the pack's details.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class CharacterPackPurchasedData : TransactionAnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public bool isTrial;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public ShopItemPurchaseLocation gameLocation;
    public bool discounted;
    public List<string> skinIDs;

    public CharacterPackPurchasedData(Product product) : base(product)
    {
    }
}
