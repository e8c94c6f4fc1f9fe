/// <summary>
/// Actions reported in UIInteractionData.uiAction; Tap is the only value.
/// </summary>
public enum UIAction
{
    Tap
}
