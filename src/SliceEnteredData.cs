/// <summary>
/// Analytics payload naming the slice entered and the character ID.
/// </summary>
public class SliceEnteredData : AnalyticsData
{
    public string sliceID, characterID;
}
