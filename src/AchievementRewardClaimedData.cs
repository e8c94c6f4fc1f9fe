/// <summary>
/// An achievement's reward claimed (Achievement.ClaimReward); sent without parameters.
/// </summary>
public class AchievementRewardClaimedData : AnalyticsData
{
}
