/// <summary>
/// Analytics payload for a completed tutorial and its duration.
/// </summary>
public class TutorialCompletedData : AnalyticsData
{
    public string tutorialID;
    public int duration;
}
