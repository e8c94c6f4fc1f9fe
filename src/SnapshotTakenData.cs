/// <summary>
/// Analytics payload for a snapshot: character, skin, area and slice IDs.
/// </summary>
public class SnapshotTakenData : AnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public string areaID, sliceID;
}
