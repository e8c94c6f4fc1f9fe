using UnityEngine;
using UnityEngine.UI;
using Characters;
using Lanretor.Util;

/// <summary>
/// Opens the queued capsules one by one: the rarity is drawn from GachaManager's queue, the odds
/// are updated and a character or accessory of that rarity is unlocked (a duplicate pays into the
/// piggy bank inside PlayerDataManager).
/// </summary>
public class GachaponOpenRewardFrame : ScalingFrame
{
    [SerializeField] private RandomizedOddsList oddsList;
    [SerializeField] private Text rewardText;
    [SerializeField] private Text rarityText;
    [SerializeField] private GameObject duplicateObject;

    void Start()
    {
        OpenCapsule();
    }

    void OpenCapsule()
    {
        PlayerDataManager player = SingletonBehaviour<PlayerDataManager>.Instance;
        GachaManager gacha = SingletonBehaviour<GachaManager>.Instance;
        GachaponRarity rarity = gacha.NextGachaponRarity();
        gacha.PopGachapon();
        player.UpdateOdds(rarity);

        CharacterRarity characterRarity = CharacterData.ConverRarity(rarity);
        CharacterSkinRarityItem item;
        bool isDuplicate;
        if (CharacterData.IsCharacter(rarity))
        {
            item = oddsList.GetRandomCharacter(characterRarity);
            isDuplicate = player.SetcharacterGachaponed(item.characterKey, true, characterRarity);
            SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.GetCharacter, 1);
        }
        else
        {
            item = oddsList.GetRandomAccessory(characterRarity);
            isDuplicate = player.SetAccessoryGachaponed(item.characterKey, item.skinKey, characterRarity);
        }

        rewardText.text = Localizer.GetText(Localizer.GetCharacterTitleKey(item.characterKey + "." + item.skinKey));
        rarityText.text = characterRarity.ToString();
        duplicateObject.SetActive(isDuplicate);
    }

    /// <summary>Opens the next queued capsule, or closes when none is left.</summary>
    public void DidPressOk()
    {
        if (SingletonBehaviour<GachaManager>.Instance.GetGachapons() > 0)
        {
            OpenCapsule();
        }
        else
        {
            DidPressBack();
        }
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            DidPressOk();
        }
    }
}
