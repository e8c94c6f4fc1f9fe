using System;

/// <summary>
/// Saved state of one daily quest slot; Key names the quest definition.
/// </summary>
[Serializable]
public class RMDailyQuestInfo
{
    public string Key;
    public int Count;
    public DateTime CreationDate;
    public bool IsClaimed;
    public int Progress;
}
