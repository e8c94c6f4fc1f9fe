/// <summary>
/// Analytics event "areaEntered" with the area and character IDs.
/// </summary>
public class AreaEnteredData : AnalyticsData
{
    public string areaID, characterID;
}
