/// <summary>
/// Analytics payload for a failed slice: distance, duration, reason and speed level.
/// </summary>
public class SliceFailedData : AnalyticsData
{
    public string sliceID, characterID;
    public int distance, duration;
    public FailureReason failureReason;
    public SpeedLevel speedLevel;
}
