/*
 * Triggers that AchievementTally and DailyQuest select through their Trigger field.
 */
namespace Stats
{
    public enum StatTriggers
    {
        GetCharacter,
        CollectCoin,
        GameStart,
        GameEnd,
        ScoreTallied
    }
}
