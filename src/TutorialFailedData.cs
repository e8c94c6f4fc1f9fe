/// <summary>
/// Analytics payload for a failed tutorial: its reason and duration.
/// </summary>
public class TutorialFailedData : AnalyticsData
{
    public string tutorialID;
    public FailureReason failureReason;
    public int duration;
}
