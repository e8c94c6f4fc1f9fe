/*
 * An asset that holds per-rarity visual settings. When the asset is enabled, OnEnable indexes the
 * data array by rarity. DataForRarity then looks values up there and returns null for a rarity
 * that has no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Characters;
using Lanretor.Util;

[CreateAssetMenu(fileName = "Rarity List", menuName = "Lanretor/Characters/New Character Rarity List")]
public class RarityList : ScriptableJSONObject
{
    public RarityData[] data;

    private Dictionary<CharacterRarity, RarityData> dict;

    private void OnEnable()
    {
        dict = new Dictionary<CharacterRarity, RarityData>();

        foreach(RarityData d in data)
        {
            // Dictionary.Add throws on a repeated key, so each rarity may appear only once in
            // data.
            dict.Add(d.rarity, d);
        }
    }

    public RarityData DataForRarity(CharacterRarity rarity)
    {
        if(dict.ContainsKey(rarity))
        {
            return dict[rarity];
        }

        return null;
    }
}
[System.Serializable]
public class RarityData
{
    public CharacterRarity rarity;

    public string selectParticleKey;
    public string unselectedParticleKey;

    public Sprite rarityStars;

    //Background
    [Header("Background Colors")]
    public Color backgroundColor;
    public Color inactiveBackgroundColor;

    //Text
    [Header("Text Properties")]
    public Vector2 movement;
    public Color textFillColor = Color.white;
    public Color textOutlineColor = Color.white;
}
