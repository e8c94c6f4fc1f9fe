/// <summary>
/// Screens a UI interaction is reported from, in UIInteractionData.uiLocation.
/// </summary>
public enum UILocation
{
    Achievements,
    CharacterSelection,
    Home,
    News,
    Quests,
    RivrProfile,
    RivrSelection,
    RivrUpgrades
}
