/// <summary>
/// Analytics payload for a completed slice: score, distance, duration and coins picked up.
/// </summary>
public class SliceCompletedData : AnalyticsData
{
    public string sliceID, characterID;
    public int score, distance, duration, coinsPickedUp;
}
