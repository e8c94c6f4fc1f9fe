/*
 * Rarity tiers; Balance pays more piggy bank coins for higher ones.
 */
namespace Characters
{
    public enum CharacterRarity
    {
        Common,
        Rare,
        Epic,
        Legendary
    }
}
