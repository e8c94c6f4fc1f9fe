/// <summary>
/// Analytics event for a finished quest, with its cost and duration.
/// </summary>
public class QuestCompletedData : AnalyticsData
{
    public string questID;
    public int questNumber, duration, coinsSpent, coins;
}
