/// <summary>
/// How a news item shows its date.
/// </summary>
public enum NewsDateReference
{
    DaysAgo,
    ActualDate
}
