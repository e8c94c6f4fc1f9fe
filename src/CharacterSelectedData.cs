/// <summary>
/// Analytics event "characterSelected"; gameLocation says where the choice happened.
/// </summary>
public class CharacterSelectedData : AnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public bool isTrial;
    public string skinID, skinRarity;
    public CharacterOrSkinSelectLocation gameLocation;
}
