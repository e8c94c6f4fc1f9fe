using System.Collections.Generic;
using Characters;
using UnityEngine;

/// <summary>
/// The gachapon prize pools: characters and accessories, each with a rarity.
/// </summary>
[CreateAssetMenu(fileName = "RandomizedOddsList", menuName = "Lanretor/Characters/Randomized Odds List")]
public class RandomizedOddsList : ScriptableObject
{
    public List<CharacterSkinRarityItem> characters = new List<CharacterSkinRarityItem>();
    public List<CharacterSkinRarityItem> accessories = new List<CharacterSkinRarityItem>();

    /// <summary>
    /// A random character of that rarity, or null when the pool has none.
    /// </summary>
    public CharacterSkinRarityItem GetRandomCharacter(CharacterRarity rarity)
    {
        return RandomOf(characters, rarity);
    }

    public CharacterSkinRarityItem GetRandomAccessory(CharacterRarity rarity)
    {
        return RandomOf(accessories, rarity);
    }

    static CharacterSkinRarityItem RandomOf(List<CharacterSkinRarityItem> pool, CharacterRarity rarity)
    {
        List<CharacterSkinRarityItem> matching = pool.FindAll(i => i.rarity == rarity);
        return matching.Count == 0 ? null : matching[Random.Range(0, matching.Count)];
    }
}
