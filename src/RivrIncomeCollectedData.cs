/// <summary>
/// Analytics event for collected Rivr income and the player's resulting coins.
/// </summary>
public class RivrIncomeCollectedData : AnalyticsData
{
    public int coinsReceived, coins;
    public RivrIncomeCollectLocation gameLocation;
}
