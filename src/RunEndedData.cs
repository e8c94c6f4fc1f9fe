/// <summary>
/// Analytics record of an ended run: tutorial or trial mode, area and slice, character and skin
/// with rarities, run counts and score, failure reason, and purchase totals.
/// </summary>
public class RunEndedData : AnalyticsData
{
    public bool isTutorial, isTrial;
    public string areaID, sliceID;
    public string characterSetID, characterID, characterRarity;
    public string skinID, skinRarity;
    public int areasCompleted, slicesCompleted, continuesUsed, stuntsPerformed, powerUpsUsed, snapshotsTaken;
    public bool isHighScore;
    public int score, distance, duration, coinsPickedUp, coinsReceived;
    public FailureReason failureReason;
    public int coins, iapsPurchased, rewardedAdsViewed;
    public bool hasCoinDoubler;
}
