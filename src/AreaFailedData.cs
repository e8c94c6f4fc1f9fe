/// <summary>
/// Analytics event "areaFailed"; both enum fields are sent as names.
/// </summary>
public class AreaFailedData : AnalyticsData
{
    public string areaID, characterID;
    public int slicesCompleted, distance, duration;
    public FailureReason failureReason;
    public SpeedLevel speedLevel;
}
