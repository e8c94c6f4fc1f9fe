/// <summary>
/// Display states of an achievement row.
/// </summary>
public static class AchievementListItem
{
    /// <summary>
    /// HIDE: beyond the chain; SHOWN_ACTIVE: an earlier step, done; SHOWN_INACTIVE: a later step;
    /// SHOWN_MAIN: the row's own step, filled once claimed.
    /// </summary>
    public enum MedalStatus
    {
        HIDE,
        SHOWN_ACTIVE,
        SHOWN_INACTIVE,
        SHOWN_MAIN
    }
}
