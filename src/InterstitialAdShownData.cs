/// <summary>
/// Analytics event for a shown interstitial ad, with where it appeared.
/// </summary>
public class InterstitialAdShownData : AnalyticsData
{
    public InterstitialAdLocation gameLocation;
}
