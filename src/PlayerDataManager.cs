/*
 * Keeps the player's save record in memory and offers typed getters and setters for settings,
 * currencies, quests, achievements, characters, skins, gacha odds and trial state, all reading
 * through the SaveData property. Most setters end with Save, which passes the data to the PlayFab
 * sync manager only once the loading screen has ended, so earlier changes stay in memory until a
 * later Save. The sync manager calls back into this class on init, on each sync and, through the
 * delegate interface, when local and cloud saves conflict. Gacha draws run in two steps:
 * GenerateGachaRarity picks a rarity from the stored odds, and UpdateOdds must be called with the
 * result to shift those odds and the freebie counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using Lanretor.Events;
using Lanretor.PlayFab;
using Lanretor.Data;
using Lanretor.Util;
using Characters;
using Lanretor.Social;
using Stats;

public class PlayerDataManager : SingletonBehaviour<PlayerDataManager>, IPlayFabSyncDelegate
{
	/// <summary>
	/// When false, OnSyncManagerSync raises no resource-update event after a sync.
	/// </summary>
	public bool willSyncCoins = true;

	public bool isPlayerDataLoaded;

	/// <summary>
	/// The three manager references are resolved once in SingleAwake, and every later method relies
	/// on them being set.
	/// </summary>
	private PlayFabManager _playFabManager;
	private DataManager _dataManager;
	private PlayFabSyncManager _syncManager;

	public bool isLoadingScreenFinished;

	/// <summary>
	/// Looked up again on every access from the data manager at the sync manager's current slot, so
	/// a slot change redirects every getter and setter here; the cast assumes the stored object is
	/// a PlayerData.
	/// </summary>
	public PlayerData SaveData
	{
		get
		{
			return (PlayerData)_dataManager.GetSaveData(_syncManager.saveDataSlot);
		}
	}

	/// <summary>
	/// Must be assigned before SingleAwake, which asserts it is non-null and rebuilds its lookup;
	/// every skin key to index conversion below goes through it.
	/// </summary>
	public SkinIndexMapper _skinIndexMapper;

	/// <summary>
	/// Setting the sync manager's Delegate to this object routes conflict and transfer decisions to
	/// ResolveConflict and ResolveTransfer.
	/// </summary>
	protected override void SingleAwake()
	{
		_playFabManager = SingletonBehaviour<PlayFabManager>.Instance;
		_dataManager = SingletonBehaviour<DataManager>.Instance;
		_syncManager = SingletonBehaviour<PlayFabSyncManager>.Instance;
        _syncManager.Initialized += OnSyncManagerInit;
		_syncManager.Synced += OnSyncManagerSync;
		_syncManager.Delegate = this;
        Assertion.Assert(_skinIndexMapper != null, "Cannot run game since skinIndexMapper is null");
        // Rebuilt here so that skin lookups are ready before any save data is read.
        _skinIndexMapper.RepopulateDictionary();

        // The loading-screen-ended event is the only place isLoadingScreenFinished becomes true,
        // which is what lets Save reach the sync manager.
        SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.LoadingScreenEnded>(DidHideLoading);
    }

	/// <summary>
	/// After this runs, every Save call syncs; before it, Save does nothing.
	/// </summary>
	private void DidHideLoading(UniversalEvents.LoadingScreenEnded loadingEvent)
	{
		isLoadingScreenFinished = true;
		SingletonBehaviour<StatManager>.Instance.Trigger(StatTriggers.GetCharacter, 1);
	}

	public void ResetData()
	{
        // Screenshot files are deleted while the current LocalSettings is still in place, ahead of
        // resetting the save itself.
        SingletonBehaviour<PlayerDataManager>.Instance.SaveData.LocalSettings.DeleteAllScreenshotPNGOnFile();
        SaveData.ResetData();
		// This Save only syncs if the loading screen has already ended; the scene reload that
		// follows asks for game services to be reset as well.
		Save();

		SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene
		{
			autoPlay = false,
            resetGameServices = true
		});
	}

	/// <summary>
	/// Clears only device-local PlayerPrefs flags, not the synced save; keys are the character key
	/// joined to a suffix, so character "fox" with skin "hat" clears "fox_new", "foxNewSkinCount"
	/// and "foxhat_new".
	/// </summary>
	public void ResetNewSkinFlags()
    {
        PlayerPrefs.DeleteKey("NewItemCount");
        foreach (CharacterData charData in GameDataManager.Instance.CharacterList.GetAll())
        {
            PlayerPrefs.DeleteKey(charData.key + "_new");
            PlayerPrefs.DeleteKey(charData.key + "NewSkinCount");
            foreach (var skin in charData.skins)
            {
                PlayerPrefs.DeleteKey(charData.key + skin.key + "_new");
            }
        }
    }

	// Settings stuff.

	public void SetActionControlScheme(ActionControlScheme actionControlScheme)
	{
		// The enum is stored as its integer value, and GetActionControlScheme casts it back.
		SaveData.LocalSettings.actionControlScheme = (int)actionControlScheme;
        Save();
    }

	public ActionControlScheme GetActionControlScheme()
	{
		return (ActionControlScheme)SaveData.LocalSettings.actionControlScheme;
	}

	public void SetDragSensitivity(float sensitivity)
	{
		SaveData.LocalSettings.dragSensitivity = sensitivity;
        Save();
    }

    public float GetDragSensitivity()
    {
		return SaveData.LocalSettings.dragSensitivity;
    }

	public void SetAudioSettings(float bgmVolume, float sfxVolume, bool bgmOn, bool sfxOn){
		SaveData.LocalSettings.bgmVolume = bgmVolume;
		SaveData.LocalSettings.sfxVolume = sfxVolume;
		SaveData.LocalSettings.bgmOn = bgmOn;
		SaveData.LocalSettings.sfxOn = sfxOn;
		Save();
	}

	public float GetBGMVolume(){
		return SaveData.LocalSettings.bgmVolume;
	}

	public float GetSFXVolume(){
		return SaveData.LocalSettings.sfxVolume;
	}

	public bool IsBGMOn(){
		return SaveData.LocalSettings.bgmOn;
	}

	public bool IsSFXOn(){
		return SaveData.LocalSettings.sfxOn;
	}

	//Return the last data reset date. 
	public DateTime GetLastDataResetDate(){
		return SaveData.PlayerInfo.LastDataResetDate;
	}

	/// <summary>
	/// One finished game counts both toward the lifetime total and toward the interstitial ad
	/// counter, in a single Save.
	/// </summary>
	public void AddTotalPlayedGameCount(){
		SaveData.PlayerInfo.TotalPlayedGames++;
		SaveData.LocalSettings.interstitialAdCounter++;
		Save();
	}

	public int GetTotalGamesPlayedCount(){
		return SaveData.PlayerInfo.TotalPlayedGames;
	}

	public double GetCoins() {
        return SaveData.PlayerInfo.Resources.Coins;
    }

	/// <summary>
	/// A delay of zero or more raises an UpdateResourceEvent carrying that delay and the amount; a
	/// negative delay skips the event and only changes the stored balance.
	/// </summary>
	public void AddCoins(double additionalCoins, float p_updateDelay = 0f) {

        if (p_updateDelay >= 0f)
        {
            // Push the event down after delayDuration in case we're feeding in count up animations.
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(p_updateDelay, additionalCoins));
        }
        // Update acutal save data.
        SaveData.PlayerInfo.Resources.Coins += additionalCoins;
        // The balance is changed right away even when the event is delayed, so GetCoins already
        // shows the new total while an animation is still counting up.
        Save();
    }

	public double GetPigCoins() {
		return SaveData.PlayerInfo.Resources.PiggyCoins;
    }

    public void AddPigCoins(int additionalCoins) {
		SaveData.PlayerInfo.Resources.PiggyCoins += additionalCoins;
        Save();
		// The event is raised with zero values here, after the save has already been updated.
		SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0, 0));
    }

	// Rewarded Ads: Number of rewarded ads viewed
	public int GetRewardedAdsViewCount()
    {
		return SaveData.PlayerInfo.RewardedAdsViewed;
    }

	/// <summary>
	/// This count is not followed by Save, so it reaches the sync manager only with the next Save
	/// from another call.
	/// </summary>
	public void AddRewardedAdsViewCount()
    {
		SaveData.PlayerInfo.RewardedAdsViewed++;
    }

	// Number of in-app purchases ever made
	public int GetInAppsBoughtQuantity()
    {
		return SaveData.PlayerInfo.InAppsBought;
    }

	public void NewInAppBought()
    {
		SaveData.PlayerInfo.InAppsBought++;
		Save();
    }

    public void ConsumePigCoins()
    {
		// Sets the piggy balance to zero rather than subtracting, then saves and raises a
		// zero-valued resource update.
		SaveData.PlayerInfo.Resources.PiggyCoins = 0;
        Save();
		SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0, 0));
    }

	public bool IsCoinMultiplierBought()
    {
		return SaveData.PlayerInfo.Resources.CoinMult;
    }

	public void ActivateCoinMultiplier()
    {
		SaveData.PlayerInfo.Resources.CoinMult = true;
        Save();
    }

    public void ConsumeCoins(int subtractedCoins)
    {
		SaveData.PlayerInfo.Resources.Coins -= subtractedCoins;
        Save();
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0, 0));
    }

    public void AddPremium(int additionalPremium) {
		SaveData.PlayerInfo.Resources.Premium += additionalPremium;
        Save();
    }

    /// <summary>
    /// Keeps the larger of the stored and new values; there is no Save here, so the record travels
    /// with the next Save made elsewhere.
    /// </summary>
    public void SetTopCoins(int newTopCoins) {
		if (SaveData.PlayerStats.BestCoins < newTopCoins) {
			SaveData.PlayerStats.BestCoins = newTopCoins;
        }
    }

    /// <summary>
    /// Only a new best is submitted: the score goes to the leaderboard first, then the stored best
    /// is raised, then all high scores are reloaded.
    /// </summary>
    public void SetTopDistance(float newTopDistance)
    {
		if (SaveData.PlayerStats.BestDistance < newTopDistance)
        {
            // The float distance is truncated toward zero for submission, so 123.9 becomes 123.
            SingletonBehaviour<PlayerDataManager>.Instance.SubmitScore((int)newTopDistance);
			SaveData.PlayerStats.BestDistance = newTopDistance;
            SingletonBehaviour<LeaderboardManager>.Instance.ReloadAllHighScores();
        }
    }

    public void SetNoDeathTopCoin(int newTopCoins)
    {
		if (SaveData.PlayerStats.BestCoinsNoDeath < newTopCoins)
        {
			SaveData.PlayerStats.BestCoinsNoDeath = newTopCoins;
        }
    }

    public void SetNoDeathTopDistance(float newTopDistance)
    {
		if (SaveData.PlayerStats.BestDistanceNoDeath < newTopDistance)
        {
			SaveData.PlayerStats.BestDistanceNoDeath = newTopDistance;
        }
    }

    /// <summary>
    /// Saves first, which syncs only if loading has finished, then announces a Facebook login if
    /// one exists, and always ends by raising PlayFabSyncFinished.
    /// </summary>
    void OnSyncManagerInit(PlayFabSyncManager manager) {
        Save();

        if (SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn)
        {
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new FBLoggedIn());
        }
		SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.PlayFabSyncFinished());
    }

    void OnSyncManagerSync(PlayFabSyncManager manager)
    {
		if (willSyncCoins) {
			SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0, 0));
		}
	}

	#region Save

	/// <summary>
	/// The single gate for syncing: every setter that saves goes through here, and nothing is sent
	/// before the loading screen has ended.
	/// </summary>
	public void Save() {
		if (isLoadingScreenFinished) {
			_syncManager.SaveAndSync();
		}
	}

	/// <summary>
	/// The callback is kept in a field and the dialog returns through ConflictResult, so only one
	/// conflict can be waiting at a time and a second call would replace the stored callback.
	/// </summary>
	public void ResolveConflict(PlayFabData localData, PlayFabData cloudData, Action<PlayFabSyncResolution> resolution)
    {
		this.resolution = resolution;

        PlayerData localSave = (PlayerData)localData;
        PlayerData cloudSave = (PlayerData)cloudData;

        // Both saves' timestamps and coin totals are shown; the "n0" format rounds to a whole
        // number with group separators, so 12345.6 shows as "12,346" in an English culture.
        RowanMcpaddles.RMFrameManager.Instance.ShowConflicResolver(Localizer.GetText("save.conflict.title"),
                            Localizer.GetFormattedText("save.conflict.message", localData.DataTimestamp.ToString(),
                                                                                 localSave.PlayerInfo.Resources.Coins.ToString("n0"),
                                                                                 cloudData.DataTimestamp.ToString(),
                                                                                 cloudSave.PlayerInfo.Resources.Coins.ToString("n0")),
                            Localizer.GetText("save.conflict.usecloud"),
                            Localizer.GetText("save.conflict.keeplocal"),
                            ConflictResult);

		return;
	}

    /// <summary>
    /// Answers true at once, without asking the player.
    /// </summary>
    public void ResolveTransfer(PlayFabData localData, Action<bool> resolution)
    {
        resolution(true);
        return;
    }

    /// <summary>
    /// Set by ResolveConflict and read by ConflictResult; it stays null until the first conflict.
    /// </summary>
    Action<PlayFabSyncResolution> resolution;

    /// <summary>
    /// True keeps the cloud save, raises a resource update and reloads the scene with services
    /// reset; false keeps the local save and sends it to the cloud, with no reload.
    /// </summary>
    public void ConflictResult(bool confirm)
    {
        if (confirm)
        {
			resolution(PlayFabSyncResolution.OverwriteLocalAndKeepCloud);
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0, 0));

            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene
            {
                autoPlay = false,
                resetGameServices = true
            });
        }
        else
        {
			resolution(PlayFabSyncResolution.KeepLocalAndOverwriteCloud);
        }

        return;
    }

    #endregion

    #region Skin Unlocks

    /// <summary>
    /// The "default" skin has no stored skin index, so it counts as unlocked exactly when the
    /// character itself is owned.
    /// </summary>
    public bool CharacterSkinUnlocked(string characterKey, string skinKey)
    {
        if(skinKey == "default")
        {
            return IsCharacterPurchased(characterKey);
        }
        return IsAccessoryKeyAdded(characterKey, skinKey);
    }

    #endregion

    #region PlayFab
    public void PrintNews() {
		_playFabManager.FetchNews(10, (m_lambda, newsItems) => {
			foreach (TitleNewsItem newsItem in newsItems) {
			}
		});
	}

	public void PrintTime() {
		_playFabManager.FetchTime((m_lambda, time) => {
		});
    }

	/// <summary>
	/// Needs the sync manager to be online and Facebook to be logged in; otherwise no request is
	/// made and resultCallback is never called.
	/// </summary>
	public void GetLeaderBoardsFriends(Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback = null)
	{
		if (SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline() && _playFabManager.facebookManager.IsLoggedIn) {
			_playFabManager.FetchLeaderboardFeaturedScores100("Bad Bad River", true, resultCallback);
		}
	}

    /// <summary>
    /// Same request as the friends version with the flag set to false, and it only needs the sync
    /// manager to be online.
    /// </summary>
    public void GetLeaderBoardsGlobal(Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback = null)
    {
        if (SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline())
        {
            _playFabManager.FetchLeaderboardFeaturedScores100("Bad Bad River", false, resultCallback);
        }
    }

    public void LoadTitleDataError(PlayFabManager manager, string error) {
		MonoBehaviour.print("LoadTitleDataError " + error);
	}

    /// <summary>
    /// Uses the same leaderboard name as both fetch methods above, so submitted scores appear in
    /// those results.
    /// </summary>
    public void SubmitScore(int score) {
        EncryptedInt encryptedScore = new EncryptedInt(score);
		_playFabManager.SubmitLeaderboardScore("Bad Bad River", encryptedScore);
    }

	public void ShowAd() {
		SingletonBehaviour<PlayFabAdManager>.Instance.FetchImageAd((m_lambda, imageAd) => {
			Texture2D texture = imageAd.image;
		});
	}

	#endregion

	#region Key Items

    /// <summary>
    /// Converts the skin key into a per-character index through the mapper; a negative index means
    /// the key is unknown, and nothing is added then.
    /// </summary>
    public void AddAccessoryKey(string characterKey, string accessoryKey, UnlockMethod unlockMethod)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
			if (charPurchaseInfo.Id == characterKey)
            {
                var skinSlot = _skinIndexMapper.GetSkinIndexForSkinKey(characterKey, accessoryKey);
                if (skinSlot >= 0 && !charPurchaseInfo.Sk.Contains(skinSlot))
                {
                    charPurchaseInfo.Sk.Add(skinSlot);
                    RMAnalyticsHelper.OnSkinUnlocked(characterKey, accessoryKey, unlockMethod);
                    Save();
                    // The loop ends only after an add; if the skin is unknown or already present
                    // it keeps scanning later entries, and with no matching Id nothing changes and
                    // nothing is saved.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns at the first entry whose Id matches, true only for a known skin index already in
    /// that entry's Sk collection; false when no entry has the key.
    /// </summary>
    public bool IsAccessoryKeyAdded(string characterKey, string accessoryKey)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == characterKey)
            {
                var skinSlot = _skinIndexMapper.GetSkinIndexForSkinKey(characterKey, accessoryKey);
                return skinSlot >= 0 && charPurchaseInfo.Sk.Contains(skinSlot);
            }
        }
        return false;
    }

	// Tutorial Keys
	public void AddTutorialKey(string key)
	{
		SaveData.PlayerInfo.TutorialKeys.Add(key);
        Save();
    }

	/// <summary>
	/// A linear scan with exact, case-sensitive string comparison.
	/// </summary>
	public bool IsTutorialKeyAdded(string key)
    {
		foreach (string storedKey in SaveData.PlayerInfo.TutorialKeys)
		{
			if (storedKey == key)
				return true;
		}
        return false;
    }

    public string GetSelectedCharacterKey()
    {
        return SaveData.PlayerInfo.SelectedCharKey;
    }

    public void SetSelectedCharacterKey(string key)
    {
        SaveData.PlayerInfo.SelectedCharKey = key;
        Save();
    }
    #endregion

    #region Daily Quests (except for quest-specific stats);

    public bool IsSlot2Purchased()
    {
        return SaveData.PlayerInfo.DQSlot2Purchased;
    }

    public bool IsSlot3Purchased()
    {
        return SaveData.PlayerInfo.DQSlot3Purchased;
    }

    public void SetSlot2Purchased(bool isPurchased)
    {
        SaveData.PlayerInfo.DQSlot2Purchased = isPurchased;
        Save();
    }

    public void SetSlot3Purchased(bool isPurchased)
    {
        SaveData.PlayerInfo.DQSlot3Purchased = isPurchased;
        Save();
    }

    public DateTime GetDailyQuestDate()
    {
        return SaveData.PlayerInfo.DailyQuestDate;
    }

    /// <summary>
    /// Starting a new quest day also sets DQCount back to zero, so the next AssignQuestCount
    /// returns 1.
    /// </summary>
    public void SetDailyQuestDate(DateTime date)
    {
        SaveData.PlayerInfo.DailyQuestDate = date;
		SaveData.PlayerInfo.DQCount = 0;
        Save();
    }

    public DateTime GetDailyPostGameAdDate()
    {
        return SaveData.PlayerInfo.DailyPostGameAdDate;
    }

    public void SetDailyPostGameAdDate(DateTime date)
    {
        SaveData.PlayerInfo.DailyPostGameAdDate = date;
        Save();
    }

    public int GetDailyPostGameAdViews()
    {
        return SaveData.PlayerInfo.DailyPostAdViews;
    }

    public void SetDailyPostGameAdViews(int p_viewCount)
    {
        SaveData.PlayerInfo.DailyPostAdViews = p_viewCount;
        Save();
    }

    /// <summary>
    /// Resetting sets the stored count to the Balance maximum, not to zero.
    /// </summary>
    public void ResetDailyPostGameAdViews()
    {
        SaveData.PlayerInfo.DailyPostAdViews = Balance.MAX_DAILY_POST_AD_VIEWS;
        Save();
    }

    /// <summary>
    /// The index must be 0 to 2, since any other value gives a null quest that is then read;
    /// duration is in milliseconds since the quest's creation, so 90 seconds gives 90000.
    /// </summary>
    public void SetDailyQuestCompleted(int index)
    {
        var quest = GetDailyQuestAtIndex(index);
        RMAnalyticsHelper.OnQuestCompleted(new QuestCompletedData
        {
            questID = quest.Key,
            questNumber = quest.Count,
            duration = (int)(DateTime.Now.Subtract(quest.CreationDate).TotalMilliseconds),
            coinsSpent = 0,
            coins = (int)GetCoins(),
        });
    }

    /// <summary>
    /// Marking the quest claimed needs no separate Save because AddCoins below saves; analytics
    /// reports the balance after the reward, computed before the coins are added.
    /// </summary>
    public void ClaimQuestReward(int index, int reward)
    {
        var quest = GetDailyQuestAtIndex(index);
        quest.IsClaimed = true;
        RMAnalyticsHelper.OnQuestRewardClaimed(new QuestRewardClaimedData
        {
            questID = quest.Key,
            questNumber = quest.Count,
            coinsReceived = reward,
            coins = (int)GetCoins() + reward,
        });
		// Read before AddCoins so it holds the balance before the reward, giving the count-up
		// animation its starting value.
		SingletonBehaviour<GameManager>.Instance.coinsBeforeGain = (int)GetCoins();
        AddCoins(reward, 0.85f); // Add artificial delay to make count up animation feels better.
    }

    /// <summary>
    /// The three progress setters do not call Save; the progress reaches the sync manager with the
    /// next Save made elsewhere.
    /// </summary>
    public void UpdateDailyQuest1(int progress)
    {
        SaveData.PlayerInfo.DQ1.Progress = progress;
    }

    public void UpdateDailyQuest2(int progress)
    {
        SaveData.PlayerInfo.DQ2.Progress = progress;
    }

    public void UpdateDailyQuest3(int progress)
    {
        SaveData.PlayerInfo.DQ3.Progress = progress;
    }

    public int GetDQDifficultyIndex()
    {
        return SaveData.PlayerInfo.DQDifficultyIndex;
    }

    public void SetDQDifficultyIndex(int index)
    {
        SaveData.PlayerInfo.DQDifficultyIndex = index;
    }

    /// <summary>
    /// Maps index 0, 1 and 2 to the three fixed quest slots; any other index returns null.
    /// </summary>
    public RMDailyQuestInfo GetDailyQuestAtIndex(int index)
    {
        switch (index)
        {
            case 0:
                return SaveData.PlayerInfo.DQ1;
            case 1:
                return SaveData.PlayerInfo.DQ2;
            case 2:
                return SaveData.PlayerInfo.DQ3;
            default:
                return null;
        }
    }

    public void SetDailyQuestAtIndex(int index, RMDailyQuestInfo quest)
    {
        // Analytics is logged before the slot is chosen, so an index outside 0 to 2 is still
        // logged and still saved, though no slot changes.
        RMAnalyticsHelper.OnQuestStarted(quest.Key, quest.Count);

        switch (index)
        {
            case 0:
                SaveData.PlayerInfo.DQ1 = quest;
                break;
            case 1:
                SaveData.PlayerInfo.DQ2 = quest;
                break;
            case 2:
                SaveData.PlayerInfo.DQ3 = quest;
                break;
        }
        Save();
    }

    /// <summary>
    /// Increments and then returns, so counts start at 1 after SetDailyQuestDate resets them to
    /// zero.
    /// </summary>
    public int AssignQuestCount()
    {
        SaveData.PlayerInfo.DQCount += 1;
        return SaveData.PlayerInfo.DQCount;
    }

    public int GetCurrentQuestCount()
    {
        return SaveData.PlayerInfo.DQCount;
    }
    #endregion
    #region Achievements

    /// <summary>
    /// A tally id that was never set reads as 0; the setter below inserts new ids and overwrites
    /// existing ones, without calling Save.
    /// </summary>
    public double GetAchievementTallyProgress(string tallyID)
    {
        if (SaveData.PlayerStats.AchTallies.ContainsKey(tallyID))
        {
            return SaveData.PlayerStats.AchTallies[tallyID];
        }

        return 0;
    }

    public void SetAchievementTallyProgress(string tallyID, double progress)
    {
        if (SaveData.PlayerStats.AchTallies.ContainsKey(tallyID))
        {
            SaveData.PlayerStats.AchTallies[tallyID] = progress;
        }
        else
        {
            SaveData.PlayerStats.AchTallies.Add(tallyID, progress);
        }
    }

    /// <summary>
    /// Unknown ids read as false for both the claim and the notified lookups; their setters insert
    /// or overwrite and then save.
    /// </summary>
    public bool GetAchievementClaimStatus(string achievementID)
    {
        if (SaveData.PlayerStats.AchClaimStatus.ContainsKey(achievementID))
        {
            return SaveData.PlayerStats.AchClaimStatus[achievementID];
        }

        return false;
    }

    public void SetAchievementClaim(string achievementID, bool isClaimed)
    {
        if (SaveData.PlayerStats.AchClaimStatus.ContainsKey(achievementID))
        {
            SaveData.PlayerStats.AchClaimStatus[achievementID] = isClaimed;
        }
        else
        {
            SaveData.PlayerStats.AchClaimStatus.Add(achievementID, isClaimed);
        }

        Save();
    }

    public bool GetAchievementCompletionNotified(string achievementID)
    {
        if (SaveData.PlayerStats.AchCompletionNotified.ContainsKey(achievementID))
        {
            return SaveData.PlayerStats.AchCompletionNotified[achievementID];
        }

        return false;
    }

    public void SetAchievementCompletionNotified(string achievementID, bool isNotified)
    {
        if (SaveData.PlayerStats.AchCompletionNotified.ContainsKey(achievementID))
        {
            SaveData.PlayerStats.AchCompletionNotified[achievementID] = isNotified;
        }
        else
        {
            SaveData.PlayerStats.AchCompletionNotified.Add(achievementID, isNotified);
        }

        Save();
    }
    #endregion

    #region Characters & Accessories

    /// <summary>
    /// Falls back to "default" both when the character has no entry and when the mapper finds no
    /// skin for the stored Eq index.
    /// </summary>
    public string GetEquippedAccessoryForCharacterKey(string characterKey)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == characterKey)
            {
                var skinKey = _skinIndexMapper.GetSkinKeyForSkinIndex(characterKey, charPurchaseInfo.Eq);
                return skinKey == null ? "default" : skinKey;
            }
        }
		return "default";
    }

    public void SetEquippedAccessoryForCharacterKey(string characterKey, string accessoryKey)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == characterKey)
            {
                // The mapper's result is stored as is, so an unknown skin key writes its negative
                // index into Eq, which GetEquippedAccessoryForCharacterKey then reports as
                // "default" if the mapper returns null for it.
                var skinIndex = _skinIndexMapper.GetSkinIndexForSkinKey(characterKey, accessoryKey);
                charPurchaseInfo.Eq = skinIndex;
                Save();
                break;
            }
        }
    }

    #endregion

    #region Gacha Odds
    public RMGachaponOdds GetOdds()
    {
        return SaveData.PlayerInfo.GachaOdds;
    }

    /// <summary>
    /// Changes the stored odds object itself, so later draws use the new weights.
    /// </summary>
    public void UpdateOdds(GachaponRarity gachaponRarity)
    {
        UpdateOddsForHit(SaveData.PlayerInfo.GachaOdds, gachaponRarity);
    }

    /// <summary>
    /// A common hit moves weight from commons toward rares and epics and adds to both freebie
    /// counters; a rare or epic hit pulls its own tier back to base and clears its own counter.
    /// </summary>
    void UpdateOddsForHit(RMGachaponOdds odds, GachaponRarity hitRarity)
    {
        if (hitRarity == GachaponRarity.Common_Acc || hitRarity == GachaponRarity.Common_Char)
        {
            // Commons drop by 5 each, floored at 0 and capped at their base, so a value of 3
            // becomes 0; rare and epic rise by 4, 3, 2 and 1, never below base and never above
            // 100.
            odds.CommonAccOdds = Mathf.Clamp(odds.CommonAccOdds - 5, 0, Balance.GO_COMMON_SKIN_BASE);
            odds.CommonCharOdds = Mathf.Clamp(odds.CommonCharOdds - 5, 0, Balance.GO_COMMON_CHAR_BASE);
            odds.RareAccOdds = Mathf.Clamp(odds.RareAccOdds + 4, Balance.GO_RARE_SKIN_BASE, 100);
            odds.RareCharOdds = Mathf.Clamp(odds.RareCharOdds + 3, Balance.GO_RARE_CHAR_BASE, 100);
            odds.EpicAccOdds = Mathf.Clamp(odds.EpicAccOdds + 2, Balance.GO_EPIC_SKIN_BASE, 100);
            odds.EpicCharOdds = Mathf.Clamp(odds.EpicCharOdds + 1, Balance.GO_EPIC_CHAR_BASE, 100);
            odds.RareFreebieCount += 1;
            odds.EpicFreebieCount += 1;
        }
        else if (hitRarity == GachaponRarity.Rare_Acc || hitRarity == GachaponRarity.Rare_Char)
        {
            // The epic surplus is how far each epic weight sits above its base, never negative,
            // and it decides how far below base the common weights are set.
            float epicAbove_Acc = Mathf.Max(0, odds.EpicAccOdds - Balance.GO_EPIC_SKIN_BASE);
            float epicAbove_Char = Mathf.Max(0, odds.EpicCharOdds - Balance.GO_EPIC_CHAR_BASE);

            odds.CommonAccOdds = Mathf.Clamp(Balance.GO_COMMON_SKIN_BASE - epicAbove_Acc, 0, Balance.GO_COMMON_SKIN_BASE);
            odds.CommonCharOdds = Mathf.Clamp(Balance.GO_COMMON_CHAR_BASE - epicAbove_Char, 0, Balance.GO_COMMON_CHAR_BASE);
            // Clamping the base value between itself and 100 just resets the rare weights to their
            // base.
            odds.RareAccOdds = Mathf.Clamp(Balance.GO_RARE_SKIN_BASE, Balance.GO_RARE_SKIN_BASE, 100);
            odds.RareCharOdds = Mathf.Clamp(Balance.GO_RARE_CHAR_BASE, Balance.GO_RARE_CHAR_BASE, 100);

            float epicAboveAfterRare_Acc = Mathf.Max(0, odds.EpicAccOdds - Balance.GO_EPIC_SKIN_BASE);
            float epicAboveAfterRare_Char = Mathf.Max(0, odds.EpicCharOdds - Balance.GO_EPIC_CHAR_BASE);

            // The epic weights lose a quarter of their surplus, rounded down; with the epic weight
            // 8 above an integer base it ends 6 above base, since 8 - 2 = 6.
            odds.EpicAccOdds = Mathf.Clamp(Mathf.Floor(odds.EpicAccOdds - epicAboveAfterRare_Acc * 0.25f), Balance.GO_EPIC_SKIN_BASE, 100);
            odds.EpicCharOdds = Mathf.Clamp(Mathf.Floor(odds.EpicCharOdds - epicAboveAfterRare_Char * 0.25f), Balance.GO_EPIC_CHAR_BASE, 100);
            // A rare hit clears the rare freebie counter and still moves the epic one forward.
            odds.RareFreebieCount = 0;
            odds.EpicFreebieCount += 1;
        }
        else if (hitRarity == GachaponRarity.Epic_Acc || hitRarity == GachaponRarity.Epic_Char)
        {
            // Commons are set to their base minus the rare surplus; if rares are below base the
            // result rises above base and the clamp brings it back to base.
            odds.CommonAccOdds = Mathf.Clamp(Balance.GO_COMMON_SKIN_BASE - (odds.RareAccOdds - Balance.GO_RARE_SKIN_BASE), 0, Balance.GO_COMMON_SKIN_BASE);
            odds.CommonCharOdds = Mathf.Clamp(Balance.GO_COMMON_CHAR_BASE - (odds.RareCharOdds - Balance.GO_RARE_CHAR_BASE), 0, Balance.GO_COMMON_CHAR_BASE);

            float rareAbove_Acc = Mathf.Max(0, odds.RareAccOdds - Balance.GO_RARE_SKIN_BASE);
            float rareAbove_Char = Mathf.Max(0, odds.RareCharOdds - Balance.GO_RARE_CHAR_BASE);

            // Rares keep three quarters of their surplus, rounded down: 10 above an integer base
            // becomes 7 above, since 10 - 2.5 = 7.5 is floored to 7.
            odds.RareAccOdds = Mathf.Clamp(Mathf.Floor(odds.RareAccOdds - rareAbove_Acc * 0.25f), Balance.GO_RARE_SKIN_BASE, 100);
            odds.RareCharOdds = Mathf.Clamp(Mathf.Floor(odds.RareCharOdds - rareAbove_Char * 0.25f), Balance.GO_RARE_CHAR_BASE, 100);

            // An epic hit resets the epic weights to base and clears the epic freebie counter,
            // while the rare counter keeps growing.
            odds.EpicAccOdds = Mathf.Clamp(Balance.GO_EPIC_SKIN_BASE, Balance.GO_EPIC_SKIN_BASE, 100);
            odds.EpicCharOdds = Mathf.Clamp(Balance.GO_EPIC_CHAR_BASE, Balance.GO_EPIC_CHAR_BASE, 100);
            odds.RareFreebieCount += 1;
            odds.EpicFreebieCount = 0;
        }
    }

    /// <summary>
    /// Only picks a rarity and never changes the odds or counters; callers pass the result to
    /// UpdateOdds for freebie counters and weights to move.
    /// </summary>
    public GachaponRarity GenerateGachaRarity()
    {
		RMGachaponOdds odds = SaveData.PlayerInfo.GachaOdds;

        // The epic freebie check comes before the rare one, so when both counters have reached
        // their limits the draw is epic.
        if (odds.EpicFreebieCount >= Balance.EPIC_FREEBIE_COUNT)
        {
            // The integer Range excludes its upper bound, so this returns 0 or 1, an even split
            // between the two epic kinds.
            int epicIndex = UnityEngine.Random.Range(0, 2);
            if (epicIndex == 0)
                return GachaponRarity.Epic_Acc;
            else if (epicIndex == 1)
                return GachaponRarity.Epic_Char;
        }

        if (odds.RareFreebieCount >= Balance.RARE_FREEBIE_COUNT)
        {
            int rareIndex = UnityEngine.Random.Range(0, 2);
            if (rareIndex == 0)
                return GachaponRarity.Rare_Acc;
            else if (rareIndex == 1)
                return GachaponRarity.Rare_Char;
        }

        // A weighted draw: a point in 0 to total is reduced by each weight in turn, and the first
        // weight that takes it below zero wins.
        float total = odds.RareAccOdds + odds.RareCharOdds + odds.EpicAccOdds + odds.EpicCharOdds + odds.CommonAccOdds + odds.CommonCharOdds;
        // Weights 40, 30, 10, 10, 6, 4 give a total of 100; a point of 75 goes to 35, then 5, then
        // -5, so Rare_Acc is returned.
        float randomPoint = UnityEngine.Random.Range(0, total);
        
        randomPoint -= odds.CommonAccOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Common_Acc;
        }

        randomPoint -= odds.CommonCharOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Common_Char;
        }

        randomPoint -= odds.RareAccOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Rare_Acc;
        }

        randomPoint -= odds.RareCharOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Rare_Char;
        }

        randomPoint -= odds.EpicAccOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Epic_Acc;
        }

        randomPoint -= odds.EpicCharOdds;

        if (randomPoint < 0)
        {
            return GachaponRarity.Epic_Char;
        }
        // Reached when the point lands exactly on total, which the float Range allows since its
        // upper bound is inclusive, or when every weight is zero.
        return GachaponRarity.Common_Acc;
    }
    #endregion

    #region Unlocks and Profiles
    /// <summary>
    /// Returns the Ow flag of the first entry whose Id matches; a character with no entry reads as
    /// false.
    /// </summary>
    public bool IsCharacterPurchased(string key)
	{
		// Try to retrieve the character from the character dict
		foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList) {
			if (charPurchaseInfo.Id == key)
            {
                return charPurchaseInfo.Ow;
            }
		}

        // Not found in the dictionary
		return false;
	}

	/// <summary>
	/// Granting a character also sets its last-play date to now, and the first grant gives its feed
	/// its intro post.
	/// </summary>
	public void SetCharacterPurchased(string key, bool isPurchased, UnlockMethod unlockMethod)
	{
		foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList) {
			if (charPurchaseInfo.Id == key)
            {
                // The intro post is added only on the change from not owned to owned, so granting
                // the same character again adds nothing.
                if (isPurchased && !charPurchaseInfo.Ow)
                {
                    SaveData.LocalSettings.AddRivrPost(SingletonBehaviour<RivrDataManager>.Instance.GeneratorIntroPost(string.Empty), key);
                }
                charPurchaseInfo.Ow = isPurchased;
                if (isPurchased)
                {
                    SetLastPlayDateForKey(key, DateTime.Now);
                }
                // Analytics and Save run for any matching entry, including when isPurchased is
                // false; with no matching Id nothing at all happens.
                RMAnalyticsHelper.OnCharacterUnlocked(key, unlockMethod);
                Save();
                break;
            }
		}
    }

    /// <summary>
    /// Returns true for a duplicate, which is turned into piggy-bank coins, and false both for a
    /// new unlock and when no entry has the key.
    /// </summary>
    public bool SetcharacterGachaponed(string key, bool isPurchased, Characters.CharacterRarity rarity)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                // Unlike SetCharacterPurchased, this path does not set the last-play date.
                if (!charPurchaseInfo.Ow)
                {
                    SaveData.LocalSettings.AddRivrPost(SingletonBehaviour<RivrDataManager>.Instance.GeneratorIntroPost(string.Empty), key);
                    charPurchaseInfo.Ow = isPurchased;
                    RMAnalyticsHelper.OnCharacterUnlocked(key, UnlockMethod.Gachapon);
                    Save();
                    return false;
                }
                else
                {
                    // Balance.GachaDuplicatePiggyBank is called twice with the same rarity, once
                    // to credit the piggy bank and once for the analytics amount.
                    AddPigCoins(Balance.GachaDuplicatePiggyBank(rarity));
                    RMAnalyticsHelper.OnPiggyBankIncreased(new PiggyBankIncreasedData
                    {
                        coinsSaved = Balance.GachaDuplicatePiggyBank(rarity),
                        savingsSource = SavingsSource.GachaponDuplicate
                    });
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only for a duplicate skin, which becomes piggy-bank coins; false when the skin
    /// is newly added and also when the character has no entry.
    /// </summary>
    public bool SetAccessoryGachaponed(string characterKey, string accessoryKey, Characters.CharacterRarity rarity)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == characterKey)
            {
                if (!IsAccessoryKeyAdded(characterKey, accessoryKey))
                {
                    // Still returns false when AddAccessoryKey adds nothing because the mapper has
                    // no index for the key.
                    AddAccessoryKey(characterKey, accessoryKey, UnlockMethod.Gachapon);
                    return false;
                }
                else
                {
                    AddPigCoins(Balance.GachaDuplicatePiggyBank(rarity));
                    RMAnalyticsHelper.OnPiggyBankIncreased(new PiggyBankIncreasedData
                    {
                        coinsSaved = Balance.GachaDuplicatePiggyBank(rarity),
                        savingsSource = SavingsSource.GachaponDuplicate
                    });
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks up the profile by the selected character key, so it depends on SetSelectedCharacterKey
    /// having stored a key that RivrDic holds.
    /// </summary>
    public RivrData GetCurrentRivrProfile()
    {
        return SaveData.RivrDic[GetSelectedCharacterKey()];
    }

	/// <summary>
	/// A character with no entry gets the current time instead of a stored date.
	/// </summary>
	public DateTime GetLastPlayDateForKey(string key)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                return charPurchaseInfo.LP;
            }
        }
        return DateTime.Now;
    }

    /// <summary>
    /// Neither this setter nor the three below call Save; the new values are sent with the next
    /// Save made elsewhere.
    /// </summary>
    public void SetLastPlayDateForKey(string key, DateTime lastPlayDate)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                charPurchaseInfo.LP = lastPlayDate;
                break;
            }
        }
    }

    /// <summary>
    /// As with the last-play date, a missing entry gives the current time.
    /// </summary>
    public DateTime GetLastWatchedAdDateForKey(string key)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                return charPurchaseInfo.LB;
            }
        }
        return DateTime.Now;
    }

    public void SetLastWatchedAdDateForKey(string key, DateTime lastWatchAdDate)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                charPurchaseInfo.LB = lastWatchAdDate;
                break;
            }
        }
    }

    /// <summary>
    /// True when the last ad for this character was under a day ago: 20 hours gives 0.83 days and
    /// true, 30 hours gives 1.25 and false; a character with no entry gets the current time and so
    /// reads as boosted.
    /// </summary>
    public bool IsCharacterBoosted(string key)
    {
        return (DateTime.Now - GetLastWatchedAdDateForKey(key)).TotalDays < 1; //check to see if it's been 24 hours since the luck was last boosted
    }

    /// <summary>
    /// Stored as an int and cast back; a character with no entry reads as Equal.
    /// </summary>
    public FollowersStatus GetFollowerStatusForKey(string key)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                return (FollowersStatus)charPurchaseInfo.FS;
            }
        }
        return FollowersStatus.Equal;
    }

    public void SetFollowerStatusForKey(string key, FollowersStatus followersStatus)
    {
        foreach (RMCharacterPurchaseInfo charPurchaseInfo in SaveData.CharInfoList)
        {
            if (charPurchaseInfo.Id == key)
            {
                charPurchaseInfo.FS = (int)followersStatus;
                break;
            }
        }
    }
    #endregion
    #region Character Trial
    public CharacterSkinItem GetTrialSkinItem()
    {
        return SaveData.TrialInfo.TrialCharacter;
    }

    /// <summary>
    /// True once the countdown of games reaches zero or goes below it; DidFinishGame counts it down
    /// and ResetTrialCounter sets it again.
    /// </summary>
    public bool ShowTrialCharacter()
    {
        bool showTrial = SaveData.TrialInfo.GamesUntilTrial <= 0;
        if (showTrial)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True after a trial has run out through EndTrial; StartTrialCharacter and ClearTrialInfo set
    /// it back to false.
    /// </summary>
    public bool ShowBundleOffer()
    {
        return SaveData.TrialInfo.HasTried;
    }

    /// <summary>
    /// Differs from EndTrial only by leaving HasTried false, so no bundle offer follows; none of
    /// the trial methods call Save.
    /// </summary>
    public void ClearTrialInfo()
    {
		SaveData.TrialInfo.IsTrying = false;
		SaveData.TrialInfo.HasTried = false;
		SaveData.TrialInfo.TriesLeft = 0;
    }

    public void EndTrial()
    {
		SaveData.TrialInfo.IsTrying = false;
		SaveData.TrialInfo.HasTried = true;
		SaveData.TrialInfo.TriesLeft = 0;
    }

    /// <summary>
    /// Records the time of the offer and sets the game countdown, with separate Balance values for
    /// an accepted and a declined offer.
    /// </summary>
    public void ResetTrialCounter(bool didAccept)
    {
		SaveData.TrialInfo.LastTrialDate = DateTime.Now;
        if (didAccept)
        {
			SaveData.TrialInfo.GamesUntilTrial = Balance.TRIAL_COUNTER_ACCEPT;
        }
        else
        {
			SaveData.TrialInfo.GamesUntilTrial = Balance.TRIAL_COUNTER_REJECT;
        }
    }

    /// <summary>
    /// The character is stored first, then the trial is started with TriesLeft taken from the trial
    /// table's TrialCount.
    /// </summary>
    public void StartTrialCharacter(CharacterSkinItem item)
    {
        SetTrialCharacter(item);
		SaveData.TrialInfo.IsTrying = true;
		SaveData.TrialInfo.HasTried = false;
		SaveData.TrialInfo.TriesLeft = GameDataManager.Instance.TrialCharacters.TrialCount;
    }

    public void SetTrialCharacter(CharacterSkinItem item)
    {
		SaveData.TrialInfo.SetNextTrialCharacter(item.characterKey, item.skinKey);
    }

    public bool IsRunningTrial()
    {
		return SaveData.TrialInfo.IsTrying;
    }

    public int TrialGamesRemaining()
    {
		return SaveData.TrialInfo.TriesLeft;
    }

    /// <summary>
    /// During a trial each finished game uses up one try, and EndTrial runs when tries reach zero,
    /// so a TrialCount of 3 ends after the third game; otherwise the countdown to the next offer
    /// drops by one.
    /// </summary>
    public void DidFinishGame()
    {
		if (SaveData.TrialInfo.IsTrying)
        {
			SaveData.TrialInfo.TriesLeft--;
			if (SaveData.TrialInfo.TriesLeft <= 0)
            {
                EndTrial();
            }
        }
        else
        {
			SaveData.TrialInfo.GamesUntilTrial--;
        }
    }
    #endregion
}
