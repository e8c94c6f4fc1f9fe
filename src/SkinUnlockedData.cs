/// <summary>
/// Analytics payload for a skin unlock and the method that unlocked it.
/// </summary>
public class SkinUnlockedData : AnalyticsData
{
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public UnlockMethod unlockMethod;
}
