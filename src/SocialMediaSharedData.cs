/// <summary>
/// A Rivr post or a result shared; sent without parameters.
/// </summary>
public class SocialMediaSharedData : AnalyticsData
{
}
