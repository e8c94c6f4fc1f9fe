/// <summary>
/// Rewards a rewarded ad can grant, used by the ad analytics events.
/// </summary>
public enum RewardedAdType
{
    BonusCoins,
    BonusFollowers,
    Continue,
    NewQuest
}
