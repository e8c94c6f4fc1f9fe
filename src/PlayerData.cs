using System;
using System.Collections.Generic;
using Characters;
using Lanretor.PlayFab;

/// <summary>
/// The whole save of one player. A new player owns the "default" character, whose Rivr feed
/// holds its intro post, and has a purchase entry and a Rivr profile for every character of
/// GameDataManager's list.
/// </summary>
[Serializable]
public class PlayerData : PlayFabData
{
    public LocalSettings LocalSettings;
    public RMPlayerInfo PlayerInfo;
    public PlayerStats PlayerStats;
    public List<RMCharacterPurchaseInfo> CharInfoList;
    public Dictionary<string, RivrData> RivrDic;
    public TrialInfo TrialInfo;
    public List<RMGifttData> GiftDataList;
    public List<RMPromoSetData> PromoDataList;

    public PlayerData()
    {
        ResetData();
    }

    /// <summary>
    /// Back to a new player's data, in place, so holders of this object see the reset.
    /// </summary>
    public void ResetData()
    {
        DateTime now = DateTime.Now;
        DataTimestamp = now;
        LocalSettings = new LocalSettings();
        PlayerInfo = new RMPlayerInfo { LastDataResetDate = now, CoinsLastCollected = now, RivrCoinsLastIncremented = now };
        PlayerStats = new PlayerStats();
        CharInfoList = new List<RMCharacterPurchaseInfo>();
        RivrDic = new Dictionary<string, RivrData>();
        TrialInfo = new TrialInfo();
        GiftDataList = new List<RMGifttData>();
        PromoDataList = new List<RMPromoSetData>();

        foreach (CharacterData character in GameDataManager.Instance.CharacterList.GetAll())
        {
            CharInfoList.Add(new RMCharacterPurchaseInfo
            {
                Id = character.key,
                Ow = character.key == PlayerInfo.SelectedCharKey,
                LP = now
            });
            RivrDic[character.key] = new RivrData();
            if (character.key == PlayerInfo.SelectedCharKey)
            {
                // The starting character's feed begins with its intro post, the post that
                // RivrDataManager.GeneratorIntroPost makes (a save can be made before that manager loads).
                LocalSettings.AddRivrPost(new RivrPost(now, string.Empty, "intropost", true), character.key);
            }
        }
    }
}
