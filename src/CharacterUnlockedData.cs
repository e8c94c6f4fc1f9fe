/// <summary>
/// Analytics event "characterUnlocked"; unlockMethod is sent by its name.
/// </summary>
public class CharacterUnlockedData : AnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public UnlockMethod unlockMethod;
}
