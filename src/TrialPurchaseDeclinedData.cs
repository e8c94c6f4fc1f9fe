/// <summary>
/// Analytics payload for a declined trial purchase: character, skin, player totals.
/// </summary>
public class TrialPurchaseDeclinedData : AnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public int coins, iapsPurchased, rewardedAdsViewed;
}
