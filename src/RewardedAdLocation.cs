/// <summary>
/// Places in the game where a rewarded ad can be offered.
/// </summary>
public enum RewardedAdLocation
{
    Quests,
    Rivr,
    RunContinue,
    RunResults
}
