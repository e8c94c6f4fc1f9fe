/// <summary>
/// Analytics record of a started run: mode, area, character, skin, session time, coins, purchases,
/// ads and quests.
/// </summary>
public class RunStartedData : AnalyticsData
{
    public bool isTutorial, isTrial;
    public string areaID, sliceID;
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public int sessionTime;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public int questsAvailable;
}
