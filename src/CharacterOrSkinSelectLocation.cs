/// <summary>
/// Where a character or skin was selected; analytics sends the name.
/// </summary>
public enum CharacterOrSkinSelectLocation
{
    RivrSelection,
    TrialOffer
}
