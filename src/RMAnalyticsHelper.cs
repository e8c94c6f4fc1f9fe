/*
 * Routes gameplay, monetization and UI analytics events to two back ends, a DeltaDNA manager and a
 * Facebook manager. Callers either pass a finished payload to a typed On... method, or call a
 * wrapper overload that fills a payload from the game, player and character singletons and then
 * calls the typed method. Every typed method calls RecordAllEvents, which asks the payload for its
 * DeltaDNA and Facebook event lists and hands each list to its recorder; seven purchase methods
 * also call RecordAllTransactionEvents. OnAreaEntered and OnSliceEntered reset baselines in
 * GameDataManager.Instance.currentRunData, and the Failed and Completed wrappers subtract the
 * baseline fields of the GameRunInfo passed to them, so an Entered call has to come first. All
 * timing reads Time.realtimeSinceStartup.
 */
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Analytics;
using Lanretor.Social;

/// <summary>
/// Static and stateless: every value it sends is read from singletons or arguments at the moment of
/// the call.
/// </summary>
public static class RMAnalyticsHelper
{
    /// <summary>
    /// Expression-bodied, so each access re-reads DeltaDNAManager.Instance; the null check and the
    /// later RecordEvent call are separate reads of the singleton.
    /// </summary>
    private static DeltaDNAManager _ddnaAnalytics => DeltaDNAManager.Instance;
    /// <summary>
    /// Same pattern as the DeltaDNA accessor: nothing is cached, and each use reads
    /// FacebookManager.Instance again.
    /// </summary>
    private static FacebookManager _facebookAnalytics => FacebookManager.Instance;

    #region		Events Recorders
    /// <summary>
    /// Sends each entry to DeltaDNA in list order, passing the entry's four include flags so the
    /// manager decides which shared fields to attach. Returns without doing anything when the
    /// manager is missing or the list is null; an empty list records nothing.
    /// </summary>
    private static void RecordDDNAEvents(List<DDNAEventData> events)
    {
        if (_ddnaAnalytics == null)
            return;

        if (events != null)
        {
            // Count is read once into count, so entries appended while the loop runs are not sent
            // in this pass.
            for (int i=0, count =events.Count; i<count; i++)
            {
                DDNAEventData data = events[i];

                _ddnaAnalytics.RecordEvent(data.eventName, data.includeVersion, data.includeAccountAge, data.includeCountryAndGender, data.includeLanguageAndLocale, data.eventParameters);
            }
        }
    }

    /// <summary>
    /// Records at most one DeltaDNA transaction. A missing manager or a null payload returns
    /// silently, so a purchase without transaction data still gets its plain events recorded.
    /// </summary>
    private static void RecordDDNATransactionEvent(DDNATransactionEventData eventData)
    {
        if (_ddnaAnalytics == null)
            return;

        if (eventData != null)
        {
            // Forwards the purchased Unity IAP product, the received and spent product data and
            // the extra parameters in one call.
            _ddnaAnalytics.RecordUnityTransaction(eventData.transactionName, eventData.purchasedProduct, eventData.productsReceived, eventData.productsSpent, eventData.eventParameters);
        }
    }

    /// <summary>
    /// Facebook counterpart of RecordDDNAEvents, with the same guards: no manager or a null list
    /// means nothing is logged.
    /// </summary>
    private static void RecordFBEvents(List<FBEventData> events)
    {
        if (_facebookAnalytics == null)
            return;

        if (events != null)
        {
            // Count is cached here too, so entries added during the loop are not logged in this
            // pass.
            for (int i=0, count =events.Count; i<count; i++)
            {
                FBEventData data = events[i];

                // usesValue picks the LogEvent overload: true sends eventValue along with the name
                // and parameters, and false sends only name and parameters. For example, an entry
                // with usesValue true and eventValue 4.99 goes through the three-argument call.
                if (data.usesValue == true)                
                    _facebookAnalytics.LogEvent(data.eventName, data.eventValue, data.eventParameters);                
                else
                    _facebookAnalytics.LogEvent(data.eventName, data.eventParameters);
            }
        }
    }

    /// <summary>
    /// Logs one purchase with its amount and currency; a null payload or a missing manager logs
    /// nothing.
    /// </summary>
    private static void RecordFBTransactionEvent(FBTransactionEventData eventData)
    {
        if (_facebookAnalytics == null)
            return;

        if (eventData != null)
        {
            _facebookAnalytics.LogPurchase(eventData.amount, eventData.currency, eventData.eventParameters);
        }
    }

    /// <summary>
    /// Shared path for every typed event, with DeltaDNA recorded before Facebook. data must not be
    /// null, because the GetDDNAEvents call would throw before either back end is reached.
    /// </summary>
    private static void RecordAllEvents(AnalyticsData data)
    {        
        RecordDDNAEvents(data.GetDDNAEvents());
        RecordFBEvents(data.GetFBEvents());
    }

    /// <summary>
    /// Transaction counterpart of RecordAllEvents, also DeltaDNA first. The purchase methods call
    /// it after RecordAllEvents, so a purchase's plain events are recorded before its transaction.
    /// </summary>
    private static void RecordAllTransactionEvents(TransactionAnalyticsData data)
    {
        RecordDDNATransactionEvent(data.GetDDNATransactionEvent());
        RecordFBTransactionEvent(data.GetFBTransactionEvent());
    }
    #endregion

    #region	Events
    /// <summary>
    /// Each typed method below forwards its payload unchanged. Which DeltaDNA and Facebook events
    /// get sent is decided by the payload's own GetDDNAEvents and GetFBEvents, not by this class.
    /// </summary>
    public static void OnRunStarted(RunStartedData data)
    {        
        RecordAllEvents(data);
    }

    public static void OnRunEnded(RunEndedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTutorialStarted(TutorialStartedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTutorialFailed(TutorialFailedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTutorialCompleted(TutorialCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnAreaEntered(AreaEnteredData data)
    {        
        RecordAllEvents(data);
    }

    public static void OnAreaFailed(AreaFailedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnAreaCompleted(AreaCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSliceEntered(SliceEnteredData data)
    {        
        RecordAllEvents(data);
    }

    public static void OnSliceFailed(SliceFailedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSliceCompleted(SliceCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnAchievementCompleted(AchievementCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnAchievementRewardClaimed(AchievementRewardClaimedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialMediaFollowed(SocialMediaFollowedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialLoginPrompted(SocialLoginPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialLoginDeclined(SocialLoginDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialLoginConnected(SocialLoginConnectedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialLoginDisconnected(SocialLoginDisconnectedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSocialMediaShared(SocialMediaSharedData data)
    {        
        RecordAllEvents(data);
    }

    public static void OnCrossTitleRewardClaimed(CrossTitleRewardClaimed data)
    {
        RecordAllEvents(data);
    }

    public static void OnGiftClaimed(GiftClaimedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnQuestUpgradePurchased(QuestUpgradePurchasedData data)
    {        
        RecordAllEvents(data);
    }

    public static void OnRivrUpgradePurchased(RivrUpgradePurchasedData data)
    {
        RecordAllEvents(data);
    }

    /// <summary>
    /// Paid purchases record both the regular event lists and a transaction. The same object goes
    /// to both helpers, so CoinBundlePurchasedData must convert to both AnalyticsData and
    /// TransactionAnalyticsData.
    /// </summary>
    public static void OnCoinBundlePurchased(CoinBundlePurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnPiggyBankPurchased(PiggyBankPurchasedData data)
    {        
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnCoinDoublerPurchased(CoinDoublerPurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnCharacterPurchased(CharacterPurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnSkinPurchased(SkinPurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnCharacterPackPurchased(CharacterPackPurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    public static void OnPromoBundlePurchased(PromoBundlePurchasedData data)
    {
        RecordAllEvents(data);
        RecordAllTransactionEvents(data);
    }

    /// <summary>
    /// Unlike the seven purchase methods above, this one records only the regular events and no
    /// transaction.
    /// </summary>
    public static void OnGachaponPurchased(GachaponPurchasedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnCharacterUnlocked(CharacterUnlockedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSkinUnlocked(SkinUnlockedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnPiggyBankIncreased(PiggyBankIncreasedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnRivrIncomeCollected(RivrIncomeCollectedData data)
    {
        RecordAllEvents(data);
    }    

    public static void OnUIInteraction(UIInteractionData data)
    {
        RecordAllEvents(data);
    }

    public static void OnQuestStarted(QuestStartedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnQuestCompleted(QuestCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnQuestRewardClaimed(QuestRewardClaimedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnCharacterSelected(CharacterSelectedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnSnapshotTaken(SnapshotTakenData data)
    {
        RecordAllEvents(data);
    }

    public static void OnEvaluationPrompted(EvaluationPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnEvaluationDeclined(EvaluationDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnFeeedbackPrompted(FeedbackPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnFeedbackDeclined(FeedbackDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnFeedbackCompleted(FeedbackCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnReviewPrompted(ReviewPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnReviewDeclined(ReviewDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnReviewCompleted(ReviewCompletedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnRewardedAdPrompted(RewardedAdPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnRewardedAdShown(RewardedAdShownData data)
    {
        RecordAllEvents(data);
    }

    public static void OnRewardedAdDeclined(RewardedAdDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnInterstitialAdShown(InterstitialAdShownData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTrialOfferPrompted(TrialOfferPromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTrialOfferAccepted(TrialOfferAcceptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTrialOfferDeclined(TrialOfferDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTrialPurchasePrompted(TrialPurchasePromptedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnTrialPurchaseDeclined(TrialPurchaseDeclinedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnPermissionAsked(PermissionAskedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnPermissionDenied(PermissionDeniedData data)
    {
        RecordAllEvents(data);
    }

    public static void OnPermissionGranted(PermissionGrantedData data)
    {
        RecordAllEvents(data);
    }
    #endregion

    #region Events Wrappers
    /// <summary>
    /// Builds the run-start payload from live state: tutorial and trial flags, current area and
    /// slice, the selected character and its equipped skin, session time, and the player's economy
    /// counters. Everything is read at this moment, so call it after the run's area, slice and
    /// character have been set.
    /// </summary>
    public static void OnRunStarted()
    {
        RunStartedData runStartedData = new RunStartedData();		
        runStartedData.isTutorial = GameDataManager.Instance.IsInitialTutorialActive;
        runStartedData.isTrial = PlayerDataManager.Instance.IsRunningTrial();
        runStartedData.areaID = GameDataManager.Instance.currentAreaID;
        runStartedData.sliceID = GameDataManager.Instance.currentSliceID;
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();			
        // ParseCharacterID rewrites only the default key, while characterSetID and both rarities
        // come straight from the character and skin data.
        runStartedData.characterID = ParseCharacterID(currentCharacter.key);
        runStartedData.characterSetID = currentCharacter.packKey;			
        runStartedData.characterRarity = RarityClass.FromCharacterRarity(currentCharacter.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(currentCharacter);
        runStartedData.skinID = currentSkin.skinKey;
        runStartedData.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);		
        // Reported in milliseconds, unlike the whole-second durations used elsewhere; 12.3456 s
        // since startup becomes 12345.
        runStartedData.sessionTime = SessionTimeInMilliseconds();
        runStartedData.coins = (int)PlayerDataManager.Instance.GetCoins();
        runStartedData.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        runStartedData.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        runStartedData.questsAvailable = PlayerDataManager.Instance.GetCurrentQuestCount();

        OnRunStarted(runStartedData);
    }

    /// <summary>
    /// Combines the per-run counters in runInfo with live score, distance and economy state.
    /// coinsEarned becomes coinsReceived and is kept separate from runInfo.coinsPickedUp, so the
    /// caller decides what counts as earned.
    /// </summary>
    public static void OnRunEnded(int coinsEarned, GameDataManager.GameRunInfo runInfo)
    {
        RunEndedData runEndedData = new RunEndedData();
        runEndedData.isTutorial = GameDataManager.Instance.IsInitialTutorialActive;
        runEndedData.isTrial = PlayerDataManager.Instance.IsRunningTrial();
        runEndedData.areaID = GameDataManager.Instance.currentAreaID;
        runEndedData.sliceID = GameDataManager.Instance.currentSliceID;        
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        runEndedData.characterID = ParseCharacterID(currentCharacter.key);
        runEndedData.characterSetID = currentCharacter.packKey;
        runEndedData.characterRarity = RarityClass.FromCharacterRarity(currentCharacter.rarity);        
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(currentCharacter);
        runEndedData.skinID = currentSkin.skinKey;
        runEndedData.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        runEndedData.areasCompleted = runInfo.areasCompleted;
        runEndedData.slicesCompleted = runInfo.slicesCompleted;
        runEndedData.continuesUsed = runInfo.continuesUsed;
        runEndedData.stuntsPerformed = runInfo.stuntsPerformed;
        runEndedData.powerUpsUsed = runInfo.powerUpsUsed;
        runEndedData.snapshotsTaken = runInfo.snapshotsTaken;
        // True when CurrentScore is at least PlayerStats.BestDistance, so an equal value also
        // counts.
        runEndedData.isHighScore = GameManager.Instance.CurrentScore >= PlayerDataManager.Instance.SaveData.PlayerStats.BestDistance;
        runEndedData.score = GameManager.Instance.CurrentScore;
        // Distance is floored to a whole number; 812.7 is reported as 812.
        runEndedData.distance = Mathf.FloorToInt(GameManager.Instance.CurrentDistance);
        // Whole seconds since runInfo.startTime, which has to be a realtimeSinceStartup reading
        // for the difference to mean anything.
        runEndedData.duration = GetDuration(runInfo.startTime);
        runEndedData.coinsPickedUp = runInfo.coinsPickedUp;
        runEndedData.coinsReceived = coinsEarned;
        runEndedData.failureReason = runInfo.currentFailureReason;
        runEndedData.coins = (int)PlayerDataManager.Instance.GetCoins();
        runEndedData.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        runEndedData.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        runEndedData.hasCoinDoubler = PlayerDataManager.Instance.IsCoinMultiplierBought();

        OnRunEnded(runEndedData);
    }

    /// <summary>
    /// Stores the start time on GameDataManager before recording, as a realtimeSinceStartup value
    /// in seconds.
    /// </summary>
    public static void OnTutorialStarted(string tutorialID)
    {
        GameDataManager.Instance.tutorialStartTime = SessionTime();
        TutorialStartedData tutorialStartedData = new TutorialStartedData { tutorialID = tutorialID };
        OnTutorialStarted(tutorialStartedData);
    }

    public static void OnTutorialCompleted()
    {
        // Reads currentTutorialActive and currentRunData.tutorialDuration as they stand. The
        // duration is not computed in this method, so it has to be up to date before the call.
        TutorialCompletedData tutorialCompleteData = new TutorialCompletedData { tutorialID = GameDataManager.Instance.currentTutorialActive, duration = GameDataManager.Instance.currentRunData.tutorialDuration };
        OnTutorialCompleted(tutorialCompleteData);
        // Cleared only after recording, because the payload above needs the ID. A second Completed
        // or Failed call afterwards would report an empty tutorialID.
        GameDataManager.Instance.currentTutorialActive = string.Empty;
    }

    public static void OnTutorialFailed()
    {
        // Same sources as OnTutorialCompleted, plus the failure reason held in currentRunData.
        TutorialFailedData tutorialFailedData = new TutorialFailedData { tutorialID = GameDataManager.Instance.currentTutorialActive, failureReason = GameDataManager.Instance.currentRunData.currentTutorialFailureReason, duration = GameDataManager.Instance.currentRunData.tutorialDuration };
        OnTutorialFailed(tutorialFailedData);
        // Same clearing as in OnTutorialCompleted, done after the event has been recorded.
        GameDataManager.Instance.currentTutorialActive = string.Empty;
    }

    /// <summary>
    /// Records entry into the current area, then resets the area baselines that OnAreaFailed and
    /// OnAreaCompleted subtract from.
    /// </summary>
    public static void OnAreaEntered(int currentDistance)
    {
        AreaEnteredData areaEnteredData = new AreaEnteredData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        areaEnteredData.areaID = GameDataManager.Instance.currentAreaID;
        // Only the area and character are sent on entry; the per-area totals are sent later by the
        // Failed and Completed wrappers.
        areaEnteredData.characterID = ParseCharacterID(currentCharacter.key);

        OnAreaEntered(areaEnteredData);

        // The reset runs after the event, so the baselines describe the new area. The counters are
        // zeroed and distance, time and score are snapshotted. currentDistance comes from the
        // caller, and the later deltas subtract it from the floored GameManager distance.
        GameDataManager.Instance.currentRunData.areaSlicesCompleted = 0;
        GameDataManager.Instance.currentRunData.areaCoinsPickedUp = 0;
        GameDataManager.Instance.currentRunData.areaStartDistance = currentDistance;
        // Seconds since startup, the unit GetDuration expects for its startTime.
        GameDataManager.Instance.currentRunData.areaStartDuration = SessionTime();
        GameDataManager.Instance.currentRunData.areaStartScore = GameManager.Instance.CurrentScore;
    }

    /// <summary>
    /// Reports per-area figures as deltas from the baselines in runInfo, plus the failure reason
    /// and the caller's speedLevel.
    /// </summary>
    public static void OnAreaFailed(GameDataManager.GameRunInfo runInfo, SpeedLevel speedLevel)
    {
        AreaFailedData areaFailedData = new AreaFailedData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        areaFailedData.areaID = GameDataManager.Instance.currentAreaID;
        areaFailedData.characterID = ParseCharacterID(currentCharacter.key);
        areaFailedData.slicesCompleted = runInfo.areaSlicesCompleted;
        // Example: an area started at 500 with CurrentDistance 812.7 floors to 812, so the
        // distance reported is 312.
        areaFailedData.distance = Mathf.FloorToInt(GameManager.Instance.CurrentDistance) - runInfo.areaStartDistance;
        // Whole seconds since areaStartDuration; a start at 40.2 s with the clock at 65.9 s gives
        // 25.
        areaFailedData.duration = GetDuration(runInfo.areaStartDuration);
        areaFailedData.failureReason = runInfo.currentFailureReason;
        areaFailedData.speedLevel = speedLevel;

        OnAreaFailed(areaFailedData);
    }

    /// <summary>
    /// Like OnAreaFailed, but it also reports the score gained and the coins picked up in the area,
    /// and sends no failure reason or speed level.
    /// </summary>
    public static void OnAreaCompleted(GameDataManager.GameRunInfo runInfo)
    {
        AreaCompletedData areaCompletedData = new AreaCompletedData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        areaCompletedData.areaID = GameDataManager.Instance.currentAreaID;
        areaCompletedData.characterID = ParseCharacterID(currentCharacter.key);
        areaCompletedData.slicesCompleted = runInfo.areaSlicesCompleted;
        // Score gained inside this area only; a start of 1200 and a current score of 3050 gives
        // 1850.
        areaCompletedData.score = GameManager.Instance.CurrentScore - runInfo.areaStartScore;
        areaCompletedData.distance = Mathf.FloorToInt(GameManager.Instance.CurrentDistance) - runInfo.areaStartDistance;
        areaCompletedData.duration = GetDuration(runInfo.areaStartDuration);
        areaCompletedData.coinsPickedUp = runInfo.areaCoinsPickedUp;

        OnAreaCompleted(areaCompletedData);
    }

    /// <summary>
    /// Slice version of OnAreaEntered: it records entry, then resets the slice baselines used by
    /// OnSliceFailed and OnSliceCompleted.
    /// </summary>
    public static void OnSliceEntered(int currentDistance)
    {
        SliceEnteredData sliceEnteredData = new SliceEnteredData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        sliceEnteredData.sliceID = GameDataManager.Instance.currentSliceID;
        sliceEnteredData.characterID = ParseCharacterID(currentCharacter.key);

        OnSliceEntered(sliceEnteredData);

        // The event is recorded before the reset. Only coins, distance, time and score are reset
        // for slices; there is no per-slice completed-count counter.
        GameDataManager.Instance.currentRunData.sliceCoinsPickedUp = 0;
        GameDataManager.Instance.currentRunData.sliceStartDistance = currentDistance;
        GameDataManager.Instance.currentRunData.sliceStartDuration = SessionTime();
        GameDataManager.Instance.currentRunData.sliceStartScore = GameManager.Instance.CurrentScore;
    }

    /// <summary>
    /// Slice deltas use the slice baselines in runInfo; a slice started at 900 with CurrentDistance
    /// 1034.2 reports distance 134.
    /// </summary>
    public static void OnSliceFailed(GameDataManager.GameRunInfo runInfo, SpeedLevel speedLevel)
    {
        SliceFailedData sliceFailedData = new SliceFailedData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        sliceFailedData.sliceID = GameDataManager.Instance.currentSliceID;
        sliceFailedData.characterID = ParseCharacterID(currentCharacter.key);
        sliceFailedData.distance = Mathf.FloorToInt(GameManager.Instance.CurrentDistance) - runInfo.sliceStartDistance;
        sliceFailedData.duration = GetDuration(runInfo.sliceStartDuration);
        sliceFailedData.failureReason = runInfo.currentFailureReason;
        sliceFailedData.speedLevel = speedLevel;

        OnSliceFailed(sliceFailedData);
    }

    /// <summary>
    /// Reports score, distance and time gained in the slice, plus coins picked up since the last
    /// slice reset.
    /// </summary>
    public static void OnSliceCompleted(GameDataManager.GameRunInfo runInfo)
    {
        SliceCompletedData sliceCompletedData = new SliceCompletedData();
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        sliceCompletedData.sliceID = GameDataManager.Instance.currentSliceID;
        sliceCompletedData.characterID = ParseCharacterID(currentCharacter.key);
        // Score gained since sliceStartScore; a start of 400 and a current score of 760 gives 360.
        sliceCompletedData.score = GameManager.Instance.CurrentScore - runInfo.sliceStartScore;
        sliceCompletedData.distance = Mathf.FloorToInt(GameManager.Instance.CurrentDistance) - runInfo.sliceStartDistance;
        sliceCompletedData.duration = GetDuration(runInfo.sliceStartDuration);
        sliceCompletedData.coinsPickedUp = runInfo.sliceCoinsPickedUp;

        OnSliceCompleted(sliceCompletedData);
    }

    /// <summary>
    /// Looks up the character by key. characterID is taken from the character data's own key,
    /// without ParseCharacterID, so the default key is reported unchanged here.
    /// </summary>
    public static void OnCharacterUnlocked(string characterID, UnlockMethod unlockMethod)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        CharacterUnlockedData characterUnlockedData = new CharacterUnlockedData
        {
            characterSetID = characterData.packKey,
            characterID = characterData.key,
            characterRarity = RarityClass.FromCharacterRarity(characterData.rarity),
            unlockMethod = unlockMethod
        };

        OnCharacterUnlocked(characterUnlockedData);
    }    

    /// <summary>
    /// Resolves the skin by skinID within the given character instead of using the equipped skin,
    /// so the event describes the item that was just unlocked.
    /// </summary>
    public static void OnSkinUnlocked(string characterID, string skinID, UnlockMethod unlockMethod)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        Characters.CharacterSkin characterSkin = characterData.IngameSkinForKey(skinID);
        SkinUnlockedData skinUnlockedData = new SkinUnlockedData
        {
            characterSetID = characterData.packKey,
            characterID = characterData.key,
            characterRarity = RarityClass.FromCharacterRarity(characterData.rarity),
            skinID = characterSkin.skinKey,
            skinRarity = RarityClass.FromCharacterRarity(characterSkin.rarity),
            unlockMethod = unlockMethod
        };

        OnSkinUnlocked(skinUnlockedData);
    }

    /// <summary>
    /// The coins field adds coinsCollected to GetCoins; 120 held and 30 collected reports 150.
    /// </summary>
    public static void OnRivrIncomeCollected(int coinsCollected, RivrIncomeCollectLocation location)
    {
        RivrIncomeCollectedData collectedData = new RivrIncomeCollectedData
        {
            coinsReceived = coinsCollected,
            coins = (int)PlayerDataManager.Instance.GetCoins() + coinsCollected,
            gameLocation = location,
        };

        OnRivrIncomeCollected(collectedData);
    }

    /// <summary>
    /// Sends only the quest ID and its number; no economy or character fields are included.
    /// </summary>
    public static void OnQuestStarted(string questID, int questNumber)
    {
        QuestStartedData questStartedData = new QuestStartedData
        {
            questID = questID,
            questNumber = questNumber,
        };

        OnQuestStarted(questStartedData);
    }

    /// <summary>
    /// Describes the character named by characterID. CurrentCharacterSkin returns the skin equipped
    /// on that character, which need not be the character currently selected.
    /// </summary>
    public static void OnCharacterSelected(string characterID, CharacterOrSkinSelectLocation gameLocation)
    {
        Characters.CharacterData selectedCharacter = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        CharacterSelectedData data = new CharacterSelectedData();
        data.characterSetID = selectedCharacter.packKey;
        data.characterID = selectedCharacter.key;
        data.characterRarity = RarityClass.FromCharacterRarity(selectedCharacter.rarity);
        data.isTrial = PlayerDataManager.Instance.IsRunningTrial();                
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(selectedCharacter);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.gameLocation = gameLocation;        

        OnCharacterSelected(data);
    }
    
    /// <summary>
    /// Reports the given character with its equipped skin, together with the area and slice that
    /// are current when the snapshot is taken.
    /// </summary>
    public static void OnSnapshotTaken(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        SnapshotTakenData data = new SnapshotTakenData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.areaID = GameDataManager.Instance.currentAreaID;
        data.sliceID = GameDataManager.Instance.currentSliceID;
        
        OnSnapshotTaken(data);
    }

    /// <summary>
    /// coinsReceived defaults to 0 for logins that grant nothing. coins is the balance at call
    /// time, read independently of coinsReceived.
    /// </summary>
    public static void OnSocialLoginConnected(string socialMediaID, SocialLoginLocation location, int coinsReceived = 0)
    {
        SocialLoginConnectedData data = new SocialLoginConnectedData();
        data.socialMediaID = socialMediaID;
        data.gameLocation = location;
        data.coinsReceived = coinsReceived;
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnSocialLoginConnected(data);
    }

    /// <summary>
    /// Sends only the network ID and the location, without economy counters.
    /// </summary>
    public static void OnSocialLoginDisconnected(string socialMediaID, SocialLoginLocation location)
    {
        SocialLoginDisconnectedData data = new SocialLoginDisconnectedData();
        data.socialMediaID = socialMediaID;
        data.gameLocation = location;

        OnSocialLoginDisconnected(data);
    }

    /// <summary>
    /// Rewarded-ad prompt with the ad type, location and the player's coins, purchase count and
    /// ad-view count as read at call time.
    /// </summary>
    public static void OnRewardedAdPrompted(RewardedAdType rewardAdType, RewardedAdLocation rewardAdLocation)
    {
        RewardedAdPromptedData data = new RewardedAdPromptedData();
        data.rewardedAdType = rewardAdType;
        data.gameLocation = rewardAdLocation;
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnRewardedAdPrompted(data);
    }

    /// <summary>
    /// Same fields as the prompt plus coinsReceived. coins and rewardedAdsViewed are whatever
    /// PlayerDataManager holds at this moment.
    /// </summary>
    public static void OnRewardedAdShown(int coinsReceived, RewardedAdType rewardAdType, RewardedAdLocation rewardAdLocation)
    {
        RewardedAdShownData data = new RewardedAdShownData();
        data.rewardedAdType = rewardAdType;
        data.gameLocation = rewardAdLocation;
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.coinsReceived = coinsReceived;
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnRewardedAdShown(data);
    }

    /// <summary>
    /// Same payload shape as OnRewardedAdPrompted, recorded under the declined event.
    /// </summary>
    public static void OnRewardedAdDeclined(RewardedAdType rewardAdType, RewardedAdLocation rewardAdLocation)
    {
        RewardedAdDeclinedData data = new RewardedAdDeclinedData();
        data.rewardedAdType = rewardAdType;
        data.gameLocation = rewardAdLocation;
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnRewardedAdDeclined(data);
    }

    /// <summary>
    /// Interstitials carry only the location.
    /// </summary>
    public static void OnInterstitialAdShown(InterstitialAdLocation gameLocation)
    {
        InterstitialAdShownData data = new InterstitialAdShownData();
        data.gameLocation = gameLocation;

        OnInterstitialAdShown(data);
    }

    /// <summary>
    /// This and the next four trial wrappers fill the same fields: the character from the key, its
    /// equipped skin, and the economy counters. Only the payload type differs.
    /// </summary>
    public static void OnTrialOfferPrompted(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        TrialOfferPromptedData data = new TrialOfferPromptedData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        
        OnTrialOfferPrompted(data);
    }
    
    public static void OnTrialOfferAccepted(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        TrialOfferAcceptedData data = new TrialOfferAcceptedData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnTrialOfferAccepted(data);
    }

    public static void OnTrialOfferDeclined(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        TrialOfferDeclinedData data = new TrialOfferDeclinedData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnTrialOfferDeclined(data);
    }

    public static void OnTrialPurchasePrompted(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        TrialPurchasePromptedData data = new TrialPurchasePromptedData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnTrialPurchasePrompted(data);
    }

    public static void OnTrialPurchaseDeclined(string characterID)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        TrialPurchaseDeclinedData data = new TrialPurchaseDeclinedData();
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        Characters.CharacterSkin currentSkin = CurrentCharacterSkin(characterData);
        data.skinID = currentSkin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(currentSkin.rarity);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();

        OnTrialPurchaseDeclined(data);
    }

    /// <summary>
    /// The payload is built from unityProduct, and the typed method records the plain events and
    /// then a transaction from it. isTrial reflects whether a trial is running at call time.
    /// </summary>
    public static void OnCharacterPurchased(string characterID, ShopItemPurchaseLocation gameLocation, bool discounted, Product unityProduct)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        CharacterPurchasedData data = new CharacterPurchasedData(unityProduct);
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        data.isTrial = PlayerDataManager.Instance.IsRunningTrial();        
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        data.gameLocation = gameLocation;
        data.discounted = discounted;
                
        OnCharacterPurchased(data);
    }
    
    /// <summary>
    /// Skin purchase for the character named by characterID, with the product passed to the payload
    /// constructor so a transaction can be recorded.
    /// </summary>
    public static void OnSkinPurchased(string characterID, string skinID, ShopItemPurchaseLocation gameLocation, bool discounted, Product unityProduct)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        SkinPurchasedData data = new SkinPurchasedData(unityProduct);
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        data.characterRarity = RarityClass.FromCharacterRarity(currentCharacter.rarity);
        data.isTrial = PlayerDataManager.Instance.IsRunningTrial();
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        data.gameLocation = gameLocation;
        data.discounted = discounted;
        // The skin is looked up by skinID on the purchased character, not the equipped one, so
        // skinID and skinRarity describe the item bought.
        Characters.CharacterSkin skin = characterData.IngameSkinForKey(skinID);
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        data.skinID = skin.skinKey;
        data.skinRarity = RarityClass.FromCharacterRarity(skin.rarity);

        OnSkinPurchased(data);
    }

    /// <summary>
    /// Pack purchase: the character comes from characterID, and the skin IDs passed in are attached
    /// as skinIDs.
    /// </summary>
    public static void OnCharacterPackPurchased(string characterID, List<string> skinIDs, ShopItemPurchaseLocation gameLocation, bool discounted, Product unityProduct)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        CharacterPackPurchasedData data = new CharacterPackPurchasedData(unityProduct);
        data.characterSetID = characterData.packKey;
        data.characterID = characterData.key;
        Characters.CharacterData currentCharacter = CurrentCharacterSelected();
        data.characterRarity = RarityClass.FromCharacterRarity(currentCharacter.rarity);
        data.isTrial = PlayerDataManager.Instance.IsRunningTrial();
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        data.gameLocation = gameLocation;
        data.discounted = discounted;
        data.characterRarity = RarityClass.FromCharacterRarity(characterData.rarity);
        data.skinIDs = skinIDs;
        
        OnCharacterPackPurchased(data);
    }

    /// <summary>
    /// The payload carries the product, the economy counters, the location and the discount flag; a
    /// transaction follows through the typed method.
    /// </summary>
    public static void OnPromoBundlePurchased(string characterID, string skinID, ShopItemPurchaseLocation gameLocation, bool discounted, Product unityProduct)
    {
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterID);
        PromoBundlePurchasedData data = new PromoBundlePurchasedData(unityProduct);
        data.coins = (int)PlayerDataManager.Instance.GetCoins();
        data.iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity();
        data.rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount();
        data.gameLocation = gameLocation;
        data.discounted = discounted;

        OnPromoBundlePurchased(data);
    }

    /// <summary>
    /// Menu-button overload: the action is always Tap, the type is MenuButton, and the profile
    /// status is NotApplicable. The second parameter type (UILocation versus bool) keeps it apart
    /// from the profile overload below.
    /// </summary>
    public static void OnUIInteraction(string uiName, UILocation uiLocation, bool isHighlighted, int notifications = 0, bool isFeatured = false, bool isDisabled = false)
    {
        UIInteractionData data = new UIInteractionData();
        data.uiLocation = uiLocation;
        data.uiAction = UIAction.Tap;
        data.uiName = uiName;
        data.uiType = UIType.MenuButton;
        data.isHighlighted = isHighlighted;
        data.notifications = notifications;
        data.isFeatured = isFeatured;
        data.isDisabled = isDisabled;
        data.rivrProfileStatus = RivrProfileStatus.NotApplicable;

        OnUIInteraction(data);
    }

    /// <summary>
    /// Profile overload: the location is fixed to RivrSelection and the type to RivrProfile, and
    /// the caller supplies the notification count and profile status.
    /// </summary>
    public static void OnUIInteraction(string uiName, bool isHighlighted, int notifications, bool isFeatured = false, bool isDisabled = false, RivrProfileStatus rivrProfileStatus = RivrProfileStatus.NotApplicable)
    {
        UIInteractionData data = new UIInteractionData();
        data.uiLocation = UILocation.RivrSelection;
        data.uiAction = UIAction.Tap;
        data.uiName = uiName;
        data.uiType = UIType.RivrProfile;
        data.isHighlighted = isHighlighted;
        data.notifications = notifications;
        data.isFeatured = isFeatured;
        data.isDisabled = isDisabled;
        data.rivrProfileStatus = rivrProfileStatus;

        OnUIInteraction(data);
    }
    #endregion

    #region	Helper Functions
    /// <summary>
    /// Returns the key unchanged except for the exact string default, which becomes a fixed
    /// character ID. The comparison is case-sensitive, so Default passes through as is.
    /// </summary>
    public static string ParseCharacterID(string characterID)
    {
        if (characterID == "default")
            return "Rowan";
        return characterID;
    }

    /// <summary>
    /// Resolves the selected character by the key PlayerDataManager reports, for use by the
    /// wrappers that describe the current run.
    /// </summary>
    private static Characters.CharacterData CurrentCharacterSelected()
    {
        return GameDataManager.Instance.CharacterList.CharacterDataForKey(PlayerDataManager.Instance.GetSelectedCharacterKey());
    }

    /// <summary>
    /// Returns the skin equipped on the given character, found through the accessory key stored for
    /// that character's key.
    /// </summary>
    private static Characters.CharacterSkin CurrentCharacterSkin(Characters.CharacterData character)
    {
        return character.IngameSkinForKey(PlayerDataManager.Instance.GetEquippedAccessoryForCharacterKey(character.key));
    }

    /// <summary>
    /// Seconds since application start, in real time and unaffected by Time.timeScale, used as the
    /// start stamp for durations.
    /// </summary>
    public static float SessionTime()
    {
        return Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Same clock in whole milliseconds, floored; 3.9999 s becomes 3999.
    /// </summary>
    public static int SessionTimeInMilliseconds()
    {
        return Mathf.FloorToInt(Time.realtimeSinceStartup * 1000);
    }

    /// <summary>
    /// Floors the elapsed real time to whole seconds, so 9.99 s reports 9. If startTime is later
    /// than the current clock reading, the result is negative.
    /// </summary>
    public static int GetDuration(float startTime)
    {
        return Mathf.FloorToInt(Time.realtimeSinceStartup - startTime);
    }
    #endregion
}
