/// <summary>
/// Analytics event "areaCompleted"; every public field becomes a parameter.
/// </summary>
public class AreaCompletedData : AnalyticsData
{
    public string areaID, characterID;
    public int slicesCompleted, score, distance, duration, coinsPickedUp;
}
