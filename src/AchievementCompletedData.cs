/// <summary>
/// An achievement reaching its target (StatManager.Trigger); sent without parameters.
/// </summary>
public class AchievementCompletedData : AnalyticsData
{
}
