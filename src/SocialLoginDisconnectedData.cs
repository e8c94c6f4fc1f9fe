/// <summary>
/// Analytics payload for a social login disconnect and its screen.
/// </summary>
public class SocialLoginDisconnectedData : AnalyticsData
{
    public string socialMediaID;
    public SocialLoginLocation gameLocation;
}
