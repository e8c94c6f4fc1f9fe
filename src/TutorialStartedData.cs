/// <summary>
/// Analytics payload naming the tutorial that started.
/// </summary>
public class TutorialStartedData : AnalyticsData
{
    public string tutorialID;
}
