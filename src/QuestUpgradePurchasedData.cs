/// <summary>
/// Daily quest slot 2 or 3 bought (StatManager); sent without parameters.
/// </summary>
public class QuestUpgradePurchasedData : AnalyticsData
{
}
