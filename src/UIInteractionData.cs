/// <summary>
/// Analytics payload for a UI interaction: the element, its screen and its shown state, such as
/// highlight, notification count, featured and disabled.
/// </summary>
public class UIInteractionData : AnalyticsData
{
    public UILocation uiLocation;
    public UIAction uiAction;
    public string uiName;
    public UIType uiType;
    public bool isHighlighted;
    public int notifications;
    public bool isFeatured, isDisabled;
    public RivrProfileStatus rivrProfileStatus;
}
