/*
 * A CharacterSkinItem that also carries the skin's rarity.
 */
using System;
using Characters;

[Serializable]
public class CharacterSkinRarityItem : CharacterSkinItem
{
    public CharacterRarity rarity;
}
