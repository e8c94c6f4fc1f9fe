/// <summary>
/// Kind of UI element reported in UIInteractionData.uiType.
/// </summary>
public enum UIType
{
    MenuButton,
    RivrProfile
}
