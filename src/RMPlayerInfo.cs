/*
 * Serializable record without logic, so its defaults define a new player. DailyPostAdViews starts
 * at Balance.MAX_DAILY_POST_AD_VIEWS, and the gacha odds and resources start as fresh objects. DQ1
 * to DQ3 stay null until they are assigned.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Progress and resources of the player. Timestamps of timers start at creation time.
/// </summary>
[Serializable]
public class RMPlayerInfo
{
    public DateTime LastDataResetDate;
    public DateTime DailyQuestDate;
    public DateTime DailyPostGameAdDate;
    public DateTime CoinsLastCollected;
    public DateTime RivrCoinsLastIncremented;
    public int CoinCollectInterval;
    public int TotalPlayedGames;
    public int RewardedAdsViewed;
    public int InAppsBought;
    public int DQCount;
    public int DailyPostAdViews = Balance.MAX_DAILY_POST_AD_VIEWS;
    public int DQDifficultyIndex;
    public List<string> TutorialKeys = new List<string>();
    /// <summary>
    /// PlayerData.ResetData marks the character with this key as owned and gives it the intro post.
    /// </summary>
    public string SelectedCharKey = "default";
    public bool DQSlot2Purchased;
    public bool DQSlot3Purchased;
    public RMDailyQuestInfo DQ1;
    public RMDailyQuestInfo DQ2;
    public RMDailyQuestInfo DQ3;
    public RMGachaponOdds GachaOdds = new RMGachaponOdds();
    public RMResources Resources = new RMResources();
}
