/*
 * Debug panel that simulates gacha rolls through the shared PlayerDataManager and tallies the
 * results. Roll calls UnlockItem once per requested roll and then redraws the text. Each roll asks
 * the manager for a rarity and feeds that rarity back into the manager's odds update. It then
 * picks a character or accessory of that rarity from the randomizer and passes it to the manager's
 * matching Set...Gachaponed call. The tallies and the rolled-key list live only in this component
 * until Reset; the V key shows or hides the panel root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaTester : MonoBehaviour
{

    public GameObject root;
    public Text text;
    public Text text2;
    public Text text3;
    public Text text4;


    [SerializeField] private RandomizedOddsList randomizer;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            root.SetActive(!root.activeSelf);
        }
    }
    /// <summary>
    /// Tallies per kind and rarity since the last Reset; a rarity matching none of the four
    /// compared values is not counted.
    /// </summary>
    int characterCommon;
    int characterRare;
    int characterEpic;
    int characterLegendary;
    int skinCommon;
    int skinRare;
    int skinEpic;
    int skinLegendary;

    List<string> charactersRolled = new List<string>();

    /// <summary>
    /// Clears tallies and history only; the odds held by PlayerDataManager are not touched.
    /// </summary>
    public void Reset()
    {
        characterCommon = 0;
        characterRare = 0;
        characterEpic = 0;
        characterLegendary = 0;
        skinCommon = 0;
        skinRare = 0;
        skinEpic = 0;
        skinLegendary = 0;
        charactersRolled = new List<string>();
    }

    /// <summary>
    /// A non-positive amount rolls nothing but still refreshes the text.
    /// </summary>
    public void Roll(int amount)
    {
        while(amount > 0)
        {
            amount--;
            UnlockItem();
        }
        DrawText();
    }

    private void DrawText()
    {
        // Pads the label to 6 characters and each count to 4, right-aligned, so the columns line
        // up when the font is monospaced.
        string formatString = "{0,6} {1,4} {2,4}\n";
        text.text = "Rolls:\n";
        text.text += string.Format(formatString, string.Empty, "char", "skin");
        text.text += string.Format(formatString, "Common", characterCommon, skinCommon);
        text.text += string.Format(formatString, "Rare", characterRare, skinRare);
        text.text += string.Format(formatString, "Epic", characterEpic, skinEpic);

        RMGachaponOdds odds = Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.GetOdds();
        // Copies the previous odds text into text4 before text2 is rewritten, so after a batch the
        // odds before and after can be compared.
        text4.text = text2.text;
        text2.text = "GACHA ODDS:\n";
        text2.text += string.Format(formatString, string.Empty, "char", "skin");
        text2.text += string.Format(formatString, "Common", odds.CommonCharOdds, odds.CommonAccOdds);
        text2.text += string.Format(formatString, "Rare", odds.RareCharOdds, odds.RareAccOdds);
        text2.text += string.Format(formatString, "Epic", odds.EpicCharOdds, odds.EpicAccOdds);
    }

    void UnlockItem()
    {
        //generate rarity
        GachaponRarity rarity = Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.GenerateGachaRarity();

        bool isCharacter = Characters.CharacterData.IsCharacter(rarity);
        Characters.CharacterRarity convertedRarity = Characters.CharacterData.ConverRarity(rarity);

        //increasing rarity odds
        Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.UpdateOdds(rarity);

        // This roll's rarity was generated before the odds update above, so that update only
        // affects later rolls.
        CharacterSkinRarityItem item;
        Characters.CharacterRarity convertedRare;
        bool didUnlockNewContent;
        if (isCharacter)
        {
            item = randomizer.GetRandomCharacter(convertedRarity);
            convertedRare = convertedRarity;
            didUnlockNewContent = Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.SetcharacterGachaponed(item.characterKey, true, convertedRare);
            // Only character rolls raise the GetCharacter stat.
            Lanretor.Util.SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.GetCharacter, 1);
            if (convertedRare == Characters.CharacterRarity.Common)
            {
                characterCommon++;
            }
            else if (convertedRare == Characters.CharacterRarity.Rare)
            {
                characterRare++;
            }
            else if (convertedRare == Characters.CharacterRarity.Epic)
            {
                characterEpic++;
            }
            else if (convertedRare == Characters.CharacterRarity.Legendary)
            {
                characterLegendary++;
            }
           
        }
        else
        {
            item = randomizer.GetRandomAccessory(convertedRarity);
            convertedRare = convertedRarity;
            didUnlockNewContent = Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.SetAccessoryGachaponed(item.characterKey, item.skinKey, convertedRare);
            if (convertedRare == Characters.CharacterRarity.Common)
            {
                skinCommon++;
            }
            else if (convertedRare == Characters.CharacterRarity.Rare)
            {
                skinRare++;
            }
            else if (convertedRare == Characters.CharacterRarity.Epic)
            {
                skinEpic++;
            }
            else if (convertedRare == Characters.CharacterRarity.Legendary)
            {
                skinLegendary++;
            }
        }

        // Shows only the latest roll; the full history goes into charactersRolled as
        // character.skin keys.
        text3.text = "ROLLED: " + convertedRare.ToString() + " "+ item.characterKey +"." + item.skinKey;

        charactersRolled.Add(item.characterKey + "." + item.skinKey);
    }
}
