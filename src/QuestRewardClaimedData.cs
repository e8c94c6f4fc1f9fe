/// <summary>
/// Analytics event for claiming a quest reward and the coins received.
/// </summary>
public class QuestRewardClaimedData : AnalyticsData
{
    public string questID;
    public int questNumber, coinsReceived, coins;
}
