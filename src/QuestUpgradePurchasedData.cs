/// <summary>
/// No caller fills this event yet; it is sent without parameters.
/// </summary>
public class QuestUpgradePurchasedData : AnalyticsData
{
}
