/// <summary>
/// Receives a notice that a daily quest was claimed.
/// </summary>
public interface IDailyQuestSource
{
    void DidClaimQuest();
}
