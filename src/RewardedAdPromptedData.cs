/// <summary>
/// Analytics event for a rewarded ad offer shown to the player.
/// </summary>
public class RewardedAdPromptedData : AnalyticsData
{
    public RewardedAdType rewardedAdType;
    public RewardedAdLocation gameLocation;
    public int coins, iapsPurchased, rewardedAdsViewed;
}
