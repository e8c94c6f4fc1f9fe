/// <summary>
/// Analytics event for a rewarded ad watched, with the coins it gave.
/// </summary>
public class RewardedAdShownData : AnalyticsData
{
    public RewardedAdType rewardedAdType;
    public RewardedAdLocation gameLocation;
    public int coinsReceived;
    public int coins, iapsPurchased, rewardedAdsViewed;
}
