/// <summary>
/// Analytics payload for a connected social login, coins received and player totals.
/// </summary>
public class SocialLoginConnectedData : AnalyticsData
{
    public string socialMediaID;
    public SocialLoginLocation gameLocation;
    public int coinsReceived;
    public int coins, iapsPurchased, rewardedAdsViewed;
}
