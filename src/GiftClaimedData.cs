/// <summary>
/// A gift redeemed (RMGiftManager.RedeemGift); sent without parameters.
/// </summary>
public class GiftClaimedData : AnalyticsData
{
}
