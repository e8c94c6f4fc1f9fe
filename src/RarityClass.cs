using Characters;

/// <summary>
/// The rarity values sent in analytics events.
/// </summary>
public static class RarityClass
{
    public static string FromCharacterRarity(CharacterRarity rarity)
    {
        return rarity.ToString();
    }
}
