/// <summary>
/// Analytics event for a quest starting, with its id and number.
/// </summary>
public class QuestStartedData : AnalyticsData
{
    public string questID;
    public int questNumber;
}
