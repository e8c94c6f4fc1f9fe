/*
 * Drives the progress and social features through their frames from the main menu. These cover
 * daily quests and slot unlocks, achievements, the Rivr hub, profiles, boosts and upgrades,
 * leaderboards, rewards on the results screen, news, more games and gifts. Menu boots with an
 * exact coin total so price checks become simple sums. Shown finds the active frame of a type, and
 * Press clicks a named button inside one row. Time-based rules are tested by writing past times
 * into the save before a frame opens, and ad rewards by waiting the ad's show frames plus a
 * margin.
 */
using System;
using System.IO;
using System.Linq;
using Lanretor.UI;
using Scenes;
using Stats;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The progress and social jobs (J28-J40), driven through the real frames.</summary>
public class SocialTests : GameTest
{
    static PlayerDataManager Data => PlayerDataManager.Instance;

    /// <summary>Boots to the menu with exactly that many coins.</summary>
    void Menu(double coins)
    {
        BootToMenu();
        // Adds the difference, which can be negative: holding 250 and asking for 600 adds 350.
        Data.AddCoins(coins - Data.GetCoins(), -1f);
        Player.Frames(2);
    }

    static T Shown<T>() where T : Frame
    {
        // The active frame of that type, or null when it is not shown.
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Presses the active button of that name inside one row or panel, then runs a frame.</summary>
    static void Press(Component scope, string name)
    {
        // Only active children are searched by default, and First throws when no button has that
        // name.
        scope.GetComponentsInChildren<Button>().First(b => b.name == name).Press();
        Player.Step();
    }

    [Fact]
    public void J28_DailyQuest_ClaimRewardThenUnlockSlot2()
    {
        Menu(600);
        DailyQuest quest = StatManager.Instance.DailyQuest1;
        // Triggering the quest's own target completes slot 1.
        StatManager.Instance.Trigger(quest.Trigger, quest.Target);
        Driver.Click("DidPressDailyQuest");
        Player.Frames(30);
        // Built on focus and again by Start's staggered list: each slot is listed once.
        Assert.Equal(3, Shown<DailyQuestFrame>().GetComponentsInChildren<DailyQuestItem>().Length);
        // Claiming adds the quest reward to the 600 coins.
        Driver.Click("claimButton");
        Assert.True(StatManager.Instance.DailyQuest1.RewardClaimed);
        Assert.Equal(600 + quest.Reward, Data.GetCoins());
        Player.Frames(40);
        // All three slots are now claimed or locked, so the list offers an ad for a new quest.
        Assert.NotNull(Shown<WatchAdQuestFrame>());
        Driver.Click("DidPressBack");
        Player.Frames(5);
        // Row 1 is slot 2. Unlocking it takes 500 coins, leaving 100 plus the reward.
        Press(Shown<DailyQuestFrame>().GetComponentsInChildren<DailyQuestItem>()[1], "OnSlotUnlock");
        Assert.True(Data.IsSlot2Purchased());
        Assert.Equal(100 + quest.Reward, Data.GetCoins());
        string slot2 = StatManager.Instance.DailyQuest2.Key;
        // A slot already bought is neither charged again nor given a new quest.
        Data.AddCoins(500, -1f);
        // The check returns true for the bought slot, and the 500 just added are kept.
        Assert.True(StatManager.Instance.CheckUnlockSlot2());
        Assert.Equal(600 + quest.Reward, Data.GetCoins());
        Assert.Equal(slot2, StatManager.Instance.DailyQuest2.Key);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// Row 1 is slot 2 and row 2 is slot 3. The 499 coins are one short of the 500 that slot 2
    /// costs.
    /// </summary>
    [Theory]
    [InlineData(1, 499)]
    [InlineData(2, 999)]
    public void J28_UnlockSlot_TooFewCoins_ShowsShopPromptAndKeepsCoins(int row, int coins)
    {
        Menu(coins);
        Driver.Click("DidPressDailyQuest");
        Player.Frames(30);
        Press(Shown<DailyQuestFrame>().GetComponentsInChildren<DailyQuestItem>()[row], "OnSlotUnlock");
        // Coins are unchanged, the slot is still locked and the shop prompt is shown.
        Assert.Equal(coins, Data.GetCoins());
        Assert.False(row == 1 ? Data.IsSlot2Purchased() : Data.IsSlot3Purchased());
        Assert.Contains("You don't have enough coins.", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J28_SlotWithoutAQuest_ListsEverySlotAndOffersANewQuest()
    {
        Menu(0);
        // A saved quest the quest data no longer holds leaves slot 1 empty.
        Data.SaveData.PlayerInfo.DQ1.Key = "dq_gone";
        // Reset reloads the quests from the edited save.
        StatManager.Instance.Reset();
        Driver.Click("DidPressDailyQuest");
        Player.Frames(30);
        // All three rows are still listed, the ad offer for a new quest appears and there is
        // nothing to claim.
        Assert.Equal(3, Shown<DailyQuestFrame>().GetComponentsInChildren<DailyQuestItem>().Length);
        Assert.NotNull(Shown<WatchAdQuestFrame>());
        Assert.DoesNotContain("button claimButton", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J28_WatchAdForNewQuest_ReplacesTheClaimedQuest()
    {
        Menu(0);
        DailyQuest quest = StatManager.Instance.DailyQuest1;
        StatManager.Instance.Trigger(quest.Trigger, quest.Target);
        Driver.Click("DidPressDailyQuest");
        Player.Frames(30);
        Driver.Click("claimButton");
        Player.Frames(40);
        Driver.Click("DidPressWatchAd");
        // Waits the ad's full show time plus 5 frames, so its reward has been given.
        Player.Frames(DeltaDNA.AdsStandIn.ShowFrames + 5);
        Assert.Null(Shown<WatchAdQuestFrame>());
        // The ad swaps slot 1 for an unclaimed quest with a different key and closes the offer
        // frame.
        Assert.False(StatManager.Instance.DailyQuest1.RewardClaimed);
        Assert.NotEqual(quest.Key, StatManager.Instance.DailyQuest1.Key);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J28_StartingARun_AdvancesTheRunQuest()
    {
        Menu(0);
        // Slot 1 gets the run-start quest with progress 4, and Reset makes the stat manager load
        // it.
        Data.SaveData.PlayerInfo.DQ1 = new RMDailyQuestInfo { Key = "dq_starts", Progress = 4, CreationDate = DateTime.Now };
        StatManager.Instance.Reset();
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 900));
        // Starting the run takes the progress to 5 and logs the quest's completion event.
        Assert.Equal(5, StatManager.Instance.DailyQuest1.Progress);
        Assert.Contains(Log, l => l.StartsWith("DeltaDNA event questCompleted") && l.Contains("dq_starts"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J28_QuestProgress_StopsAtTargetAndClaimsOnce()
    {
        Menu(0);
        DailyQuest quest = StatManager.Instance.DailyQuest1;
        // One short of the target cannot be claimed. The next 5 overshoot the target and are kept,
        // so with a target of 10 the progress goes 9, then 14. Later triggers add nothing.
        StatManager.Instance.Trigger(quest.Trigger, quest.Target - 1);
        Assert.False(quest.ClaimReward());
        StatManager.Instance.Trigger(quest.Trigger, 5);
        Assert.Equal(quest.Target - 1 + 5, quest.Progress);
        StatManager.Instance.Trigger(quest.Trigger, 5);
        Assert.Equal(quest.Target - 1 + 5, quest.Progress);
        // Claiming succeeds once, and the reward lands on the zero-coin balance.
        Assert.True(quest.ClaimReward());
        Assert.False(quest.ClaimReward());
        Assert.Equal(quest.Reward, Data.GetCoins());
    }

    [Fact]
    public void J29_Achievements_ClaimShowsNextInChain_StatsTab()
    {
        Menu(40);
        // Collecting 150 coins fills the first coin achievement at 100/100.
        StatManager.Instance.Trigger(StatTriggers.CollectCoin, 150);
        Driver.Click("DidPressAchievement");
        Player.Frames(30);
        Assert.Contains("text progressText: 100/100", Driver.Screen());
        Driver.Click("claimButton");
        Player.Wait(1.5f);
        // Claiming adds 50 to the 40 held. The chain then shows its next step at 150/1000, keeping
        // the coins already counted.
        Assert.Equal(90, Data.GetCoins());
        // The coin HUD counts up from the total before the reward.
        Assert.Equal("90", Shown<CoinFrame>().coinText.text);
        Assert.True(StatManager.Instance.Achievements["coins_1"].RewardClaimed);
        Assert.Contains("text progressText: 150/1000", Driver.Screen());
        Assert.DoesNotContain("text progressText: 100/100", Driver.Screen());
        // The Stats tab shows the stats view and hides the achievements view.
        Driver.Click("DidPressStats");
        Assert.True(Shown<AchievementsFrame>().transform.Find("statsView").gameObject.activeSelf);
        Assert.False(Shown<AchievementsFrame>().transform.Find("achievementsView").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J31_RivrHub_CollectIncomeOnTimer()
    {
        Menu(0);
        // The last collection was 10 minutes ago (first interval: 5 minutes), the last increment 30 minutes ago.
        Data.SaveData.PlayerInfo.CoinsLastCollected = DateTime.Now.AddMinutes(-10);
        Data.SaveData.PlayerInfo.RivrCoinsLastIncremented = DateTime.Now.AddMinutes(-30);
        // The default character gets 200 followers.
        Data.SaveData.RivrDic["default"].F = 200;
        Driver.Click("DidPressRivr");
        Player.Frames(5);
        // 200 followers x 0.1 coin per follower an hour, for 30 minutes: 10 coins accrued.
        Assert.Contains("text followerCountText: 200", Driver.Screen());
        Assert.Contains("text revenueText: 110", Driver.Screen());
        Assert.Contains("text collectButtonText: Claim", Driver.Screen());
        // Collecting pays the 110 shown, records it in the analytics event and empties the accrued
        // Rivr coins.
        Driver.Click("DidPressCollect");
        Player.Frames(5);
        Assert.Equal(110, Data.GetCoins());
        Assert.Equal(110, Assert.Single(DeltaDNA.DDNA.Instance.RecordedEvents, e => e.Name == "rivrIncomeCollected").Parameters["coins"]);
        Assert.Equal(0, Data.SaveData.PlayerInfo.Resources.RivrCoins);
        // The next collection is about 900 seconds (15 minutes) away. That matches the
        // notification's delay in the 890s and the 14:5x label.
        Assert.InRange(RivrDataManager.Instance.TimeRemainingToCollect(), 898, 900);
        Assert.Contains(Log, l => l.StartsWith("[Notifications] in 89") && l.Contains("Rivr Earnings Ready!"));
        Assert.Contains("text collectButtonText: 14:5", Driver.Screen());
        // A second press before the timer ends pays nothing and shows the come-back-later text.
        Driver.Click("DidPressCollect");
        Assert.Equal(110, Data.GetCoins());
        Assert.Contains("Come back later to claim your earnings!", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Theory]
    [InlineData(23, 500)]
    [InlineData(25, 484)]
    [InlineData(49, 469)]
    public void J31_FollowerDecay_OneStepPerFullDayAway(int hoursAway, int followersLeft)
    {
        Menu(0);
        // At 23 hours away no full day has passed, so 500 stays. At 25 hours one step gives 484,
        // and at 49 hours two steps give 484, then 469.
        Data.SaveData.RivrDic["default"].F = 500;
        Data.SetLastPlayDateForKey("default", DateTime.Now.AddHours(-hoursAway));
        Driver.Click("DidPressRivr");
        Player.Frames(2);
        // Each step loses max/100 + followers/100 + 1 = 10 + 5 + 1 (then 10 + 4 + 1 + ... on 484).
        Assert.Equal(followersLeft, Data.SaveData.RivrDic["default"].F);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J31_LockedCharacter_OffersCharacterSelect()
    {
        Menu(0);
        Driver.Click("DidPressRivr");
        Player.Frames(2);
        RivrItem otter = Shown<RivrFrame>().GetComponentsInChildren<RivrItem>().First(i => i.key == "otter");
        // A locked character's label offers to unlock it. Pressing the item opens a modal instead
        // of the profile.
        Assert.Contains("Tap to unlock", otter.followersLabel.text);
        otter.itemButton.Press();
        Player.Step();
        Assert.NotNull(Shown<BasicModalFrame>());
        Assert.Null(Shown<RivrProfileFrame>());
        Assert.Empty(Errors);
    }

    /// <summary>Opens the Rivr profile of the default character from the hub.</summary>
    void Profile()
    {
        Driver.Click("DidPressRivr");
        Player.Frames(2);
        // Opens the default character's item, then waits 5 frames for the profile to build.
        Shown<RivrFrame>().GetComponentsInChildren<RivrItem>().First(i => i.key == "default").itemButton.Press();
        Player.Frames(5);
    }

    [Fact]
    public void J32_RivrProfile_FeedBoostAndShare()
    {
        Menu(0);
        // A post refers to image key shot1. The PNG is written to the path the manager gives for
        // that key, so the feed can load it.
        RivrDataManager.Instance.AddRivrPost("default", "shot1");
        System.IO.File.WriteAllBytes(RivrDataManager.Instance.GetURLForIMGKey("shot1"), new Texture2D(4, 4).EncodeToPNG());
        Profile();
        RivrProfileFrame profile = Shown<RivrProfileFrame>();
        Assert.Equal("default", profile.characterKey);
        // The feed begins with the starting character's intro post: its name and the date.
        Assert.Equal(2, profile.GetComponentsInChildren<RivrProfileItem>().Length);
        Assert.Matches("Rowan.*" + DateTime.Today.ToString("yyyy-MM-dd"), Assert.Single(profile.GetComponentsInChildren<RivrProfileIntroItem>()).transform.Find("message").GetComponent<Text>().text);
        RivrProfileImageItem post = profile.GetComponentInChildren<RivrProfileImageItem>();
        // The image post has three comments and three emotes. Its share button logs a share
        // message that names the image file.
        Assert.Equal(3, post.commentList.Count);
        Assert.Equal(3, post.emoteList.Count);
        Press(post, "DidPressShare");
        Assert.Contains(Log, l => l.StartsWith("[NativeShare] Check out my river snapshot!") && l.Contains("shot1.png"));

        // Boosting through a watched ad boosts the character. The profile's timer then starts at
        // 23:59, and a second boost is refused.
        Driver.Click("DidPressBoost");
        Driver.Click("DidPressWatchAd");
        Player.Frames(DeltaDNA.AdsStandIn.ShowFrames + 5);
        Assert.True(Data.IsCharacterBoosted("default"));
        Driver.Click("DidPressBack");
        Player.Frames(5);
        Assert.StartsWith("23:59:", profile.boostText.text);
        Driver.Click("DidPressBoost");
        Assert.Contains("Come back later to boost again!", Driver.Screen());
        // An unlocked character's feed gets its intro post once.
        Data.SetCharacterPurchased("otter", true, UnlockMethod.SinglePurchase);
        Data.SetCharacterPurchased("otter", true, UnlockMethod.SinglePurchase);
        // Two purchases of the same character still leave a single intro post in its feed.
        Assert.True(Assert.Single(Data.SaveData.LocalSettings.GetRivrPostListForKey("otter")).isIntro);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J32_PlayFromProfile_StartsARunWithThatCharacter()
    {
        Menu(0);
        Profile();
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 900));
        // The run uses the profile's character, and the profile frame is gone once the run is in
        // game.
        Assert.Equal("default", Data.GetSelectedCharacterKey());
        Assert.Null(Shown<RivrProfileFrame>());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J32_Boost_LastsOneDay()
    {
        Menu(0);
        // The boost depends on when the last ad was watched: 23 hours ago still counts, 25 hours
        // ago does not.
        Data.SetLastWatchedAdDateForKey("default", DateTime.Now.AddHours(-23));
        Assert.True(Data.IsCharacterBoosted("default"));
        Data.SetLastWatchedAdDateForKey("default", DateTime.Now.AddHours(-25));
        Assert.False(Data.IsCharacterBoosted("default"));
    }

    [Fact]
    public void J33_RivrUpgrade_BuyLevelWithCoins()
    {
        Menu(300);
        Profile();
        Driver.Click("DidPressRivrUpgrade");
        Player.Frames(5);
        // The upgrade item is found by its buy button key, thm.
        RivrUpgradeItem theme = Shown<RivrUpgradeFrame>().GetComponentsInChildren<RivrUpgradeItem>().First(i => i.buyButton.buttonKey == "thm");
        Assert.Equal("100", theme.price.text);
        Assert.Equal("Themes 1", theme.title.text);
        Assert.Equal("Unlock profile theme (level 1)", theme.description.text);
        Press(theme, "DidPressBuy");
        // Level 1 costs 100 of the 300 coins. The upgrade level and the analytics event both read
        // 1.
        Assert.Equal(200, Data.GetCoins());
        Assert.Equal(1, Data.SaveData.RivrDic["default"].U.T);
        Assert.Equal(1, Assert.Single(DeltaDNA.DDNA.Instance.RecordedEvents, e => e.Name == "rivrUpgradePurchased").Parameters["upgradeLevel"]);
        Player.Frames(60);
        // The level-2 price of 250 shows with the button enabled, though only 200 coins remain.
        // Pressing it changes nothing and shows the not-enough-coins prompt.
        Assert.Equal("250", theme.price.text);
        Assert.True(theme.buyButton.enabled);
        Press(theme, "DidPressBuy");
        Assert.Equal(200, Data.GetCoins());
        Assert.Equal(1, Data.SaveData.RivrDic["default"].U.T);
        Assert.Contains("You don't have enough coins.", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J30_Leaderboards_FriendsAfterFacebookLoginAndGlobal()
    {
        Directory.CreateDirectory(dataPath);
        // The server's data file is written before boot with two players. One is linked to a
        // Facebook ID and scores 900, the other is unlinked and scores 1500.
        File.WriteAllText(Path.Combine(dataPath, "PlayFabServer.json"), "{\"Players\":{"
            + "\"P-ADA\":{\"PlayFabId\":\"P-ADA\",\"DisplayName\":\"Ada\",\"FacebookId\":\"100000000000002\",\"Statistics\":{\"Bad Bad River\":900}},"
            + "\"P-ZED\":{\"PlayFabId\":\"P-ZED\",\"DisplayName\":\"Zed\",\"Statistics\":{\"Bad Bad River\":1500}}}}");
        BootToMenu();
        Driver.Click("DidPressAchievement");
        Driver.Click("DidPressLeaderboards");
        // Before login the board lists no names.
        Assert.DoesNotContain("text name:", Driver.Screen());
        // Logging in reloads the game data and comes back to the menu.
        Driver.Click("DidPressFacebook");
        Player.Frames(10);
        Assert.True(RunUntil(() => SystemState() == "Game" && Shown<MainMenuFrame>() != null, 900));
        Player.Frames(30);
        Driver.Click("DidPressAchievement");
        Driver.Click("DidPressLeaderboards");
        string friends = Driver.Screen();
        // The friends board holds only the linked player. The global board puts the higher score
        // first, formats it with a thousands separator and shows a rank of 2.
        Assert.Contains("text name: Ada", friends);
        Assert.DoesNotContain("text name: Zed", friends);
        Driver.Click("DidPressGlobal");
        string global = Driver.Screen();
        Assert.True(global.IndexOf("text name: Zed") < global.IndexOf("text name: Ada"));
        Assert.Contains("text score: 1,500", global);
        Assert.Contains("text rank: 2.", global);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J30_Leaderboards_Offline_ShowsConnectionPromptAndAchievements()
    {
        PlayFab.PlayFabServer.Offline = true;
        Menu(0);
        Driver.Click("DidPressAchievement");
        Driver.Click("DidPressLeaderboards");
        // With the server offline, the leaderboards button shows the no-connection text and the
        // achievements view stays open.
        Assert.Contains("No internet connection", Driver.Screen());
        Assert.True(Shown<AchievementsFrame>().transform.Find("achievementsView").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    /// <summary>Plays a run from the menu that picks up that many coins and ends on the results frame.</summary>
    void RunToResults(int coins)
    {
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 900));
        // Coins are added directly and the run is ended without a death. Thirty frames then let
        // the results settle.
        GameManager.Instance.CollectCoin(coins);
        GameManager.Instance.EndGame();
        Assert.True(RunUntil(() => Shown<PostGameFrame>() != null, 900));
        Player.Frames(30);
    }

    [Fact]
    public void J34_CollectRivrIncomeFromResults_WithNotification()
    {
        Menu(0);
        // The last collection was an hour ago. The results offer 100 Rivr coins, and collecting
        // them pays out, closes the confirm frame and restarts the 900-second timer with its
        // notification.
        Data.SaveData.PlayerInfo.CoinsLastCollected = DateTime.Now.AddHours(-1);
        RunToResults(0);
        double before = Data.GetCoins();
        Driver.Click("DidPressRivrEarnings");
        Assert.Contains("Collect 100 coins from your Rivr followers?", Driver.Screen());
        Driver.Click("DidPressCollect");
        Player.Frames(5);
        Assert.Equal(before + 100, Data.GetCoins());
        Assert.Null(Shown<ConfirmRivrCollectFrame>());
        Assert.InRange(RivrDataManager.Instance.TimeRemainingToCollect(), 898, 900);
        Assert.Contains(Log, l => l.StartsWith("[Notifications] in 89") && l.Contains("Rivr Earnings Ready!"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J35_WatchAdForBonusCoins_AddsHalfTheRunsCoins()
    {
        Menu(0);
        int views = Data.GetDailyPostGameAdViews();
        // A 30-coin run offers half of that, 15, for one video, and the video uses up one daily
        // view.
        RunToResults(30);
        double before = Data.GetCoins();
        Driver.Click("DidPressGetFreeCoins");
        Assert.Contains("Watch a video to earn 15 more coins!", Driver.Screen());
        Driver.Click("DidPressWatchAd");
        Player.Frames(DeltaDNA.AdsStandIn.ShowFrames + 5);
        Assert.Equal(before + 15, Data.GetCoins());
        Assert.Equal(views - 1, Data.GetDailyPostGameAdViews());
        Driver.Click("DidPressBack");
        // A second request on the same results opens no ad frame and shows only the
        // already-watched text.
        Driver.Click("DidPressGetFreeCoins");
        Assert.Null(Shown<WatchAdCoinsFrame>());
        Assert.Contains("text text: You already watched a video for this run.", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J35_NoViewsLeftToday_HidesTheAdButton()
    {
        Menu(0);
        // With no daily views left, the results hide the free-coins button.
        Data.SetDailyPostGameAdViews(0);
        RunToResults(30);
        Assert.False(Shown<PostGameFrame>().getCoinsButton.gameObject.activeSelf);
    }

    [Fact]
    public void J35_NewDay_RefillsTheDailyAdViews()
    {
        Menu(0);
        Data.SetDailyPostGameAdViews(0);
        // Zero views dated yesterday: Reset refills the views and moves their date to today.
        Data.SetDailyPostGameAdDate(DateTime.Today.AddDays(-1));
        StatManager.Instance.Reset();
        Assert.True(Data.GetDailyPostGameAdViews() > 0);
        Assert.Equal(DateTime.Today, Data.GetDailyPostGameAdDate());
    }

    [Theory]
    [InlineData(0, 50)]
    [InlineData(1, 62)]
    public void J36_WatchAdForFollowers_AddsFivePercentOfTheCap(int accountLevel, int added)
    {
        Menu(0);
        // The account upgrade level sets the follower cap. At level 0, five percent of the cap is
        // 50, so the cap is 1000.
        Data.SaveData.RivrDic["default"].U.A = accountLevel;
        Profile();
        Driver.Click("DidPressBoost");
        Driver.Click("DidPressWatchAd");
        Player.Frames(DeltaDNA.AdsStandIn.ShowFrames + 5);
        // The ad adds followers to an empty count, and the frame says how many.
        Assert.Equal(added, Data.SaveData.RivrDic["default"].F);
        Assert.Contains("You gained " + added + " followers!", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J36_AdFails_NoFollowersAndNoBoost()
    {
        Menu(0);
        Profile();
        Driver.Click("DidPressBoost");
        // The next ad is set to fail, so no followers or boost are granted and the no-video text
        // shows.
        DeltaDNA.AdsStandIn.FailNextAd();
        Driver.Click("DidPressWatchAd");
        Player.Frames(5);
        Assert.Equal(0, Data.SaveData.RivrDic["default"].F);
        Assert.False(Data.IsCharacterBoosted("default"));
        Assert.Contains("No video is available right now.", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J40_Promo_ShopShowsPromoSetWithTimer()
    {
        Menu(0);
        Driver.Click("DidPressInApp");
        Player.Frames(10);
        InAppFrame shop = Shown<InAppFrame>();
        // The shop's promo button shows the set's banner, multiplier and bundle texts.
        Assert.True(shop.promoButton.gameObject.activeSelf);
        Assert.Equal("Winter Sale", shop.promoButtonBannerTitle.text);
        Assert.Equal("2x", shop.promoButtonXValueText.text);
        Assert.Equal("Winter Bundle", shop.promoButtonDescriptionText.text);
        // The set ends on 2030-01-01: hours, minutes and seconds left.
        Assert.Matches(@"^\d{2,}:\d{2}:\d{2}$", shop.promoButtonOfferEndsText.text);
        // The seconds left are positive and no more than the time to a day past the set's end.
        Assert.InRange(shop.TimeRemainingToCollect(), 1, (int)(new DateTime(2030, 1, 2) - DateTime.Now).TotalSeconds);
        // The saved set records when it was shown and the index of the item shown.
        RMPromoSetData shown = Assert.Single(Data.SaveData.PromoDataList);
        // The show time is stored in UTC and must fall within the last minute.
        Assert.InRange(DateTime.Parse(shown.LastShownDate), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        Assert.Equal(0, shown.LastShownItemIndex);
        // A paid promo is recorded on its set (one purchase allowed); when the timer ends the shop
        // moves on, and with nothing left on sale it hides the promo.
        UnityEngine.Purchasing.StoreStandIn.SucceedNextPurchase("promo.bundle.1");
        // The purchase is set to succeed, so pressing the promo button buys it. This records one
        // purchase on the set and one analytics event.
        shop.promoButton.Press();
        Player.Frames(5);
        Assert.Equal(1, RMPromoManager.Instance.TimesPurchasedWithinTimePeriod("set-winter", DateTime.MinValue, DateTime.MaxValue));
        Assert.Single(DeltaDNA.DDNA.Instance.RecordedEvents, e => e.Name == "promoBundlePurchased");
        // Two OK clicks close the dialogs the purchase opened.
        Driver.Click("DidPressOk");
        Driver.Click("DidPressOk");
        // Setting the private expiry to now ends the timer. With nothing left on sale, the promo
        // button is hidden.
        typeof(InAppFrame).GetField("expiryDate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(shop, DateTime.Now);
        Player.Frames(5);
        Assert.False(shop.promoButton.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J37_News_FeedArticleAndUnreadCount()
    {
        Menu(0);
        int unread = -1;
        // Two articles are unread at boot, and the menu's news badge shows.
        PlayFabNewsCount(n => unread = n);
        Assert.Equal(2, unread);
        Assert.True(Shown<MainMenuFrame>().transform.Find("newsNotifBadge").gameObject.activeSelf);
        Driver.Click("DidPressNews");
        Player.Frames(10);
        Assert.Contains("text shortTitle: Rivr is live", Driver.Screen());
        // Opening an item shows that one entry and marks the news read, so the count drops to 0.
        // Back on the list, both entries show again.
        Driver.Click("DidPressItem");
        Player.Frames(10);
        Assert.Equal(1, Shown<NewsFrame>().GetComponentsInChildren<NewsItem>().Count(i => i.CurrentEntry != null));
        PlayFabNewsCount(n => unread = n);
        Assert.Equal(0, unread);
        Driver.Click("BackButtonPressed");
        Player.Frames(10);
        Assert.Equal(2, Shown<NewsFrame>().GetComponentsInChildren<NewsItem>().Count(i => i.CurrentEntry != null));
        // West of UTC, an article posted two hours ago reads two hours ago.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // TZ is set and the time zone cache cleared so local time is recomputed west of UTC. The
        // finally block restores TZ and clears the cache again, so later tests see the old zone.
        Environment.SetEnvironmentVariable("TZ", "America/Los_Angeles");
        TimeZoneInfo.ClearCachedData();
        try
        {
            NewsItem item = Shown<NewsFrame>().GetComponentsInChildren<NewsItem>().First(i => i.CurrentEntry != null);
            // An entry dated two hours back in UTC, written as a round-trip ("o") string.
            item.SetData(new Lanretor.PlayFab.PlayFabNewsEntry { date = DateTime.UtcNow.AddHours(-2).ToString("o") });
            Assert.Equal("2 hours ago", item.duration.text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
        // Back on the menu, the badges are recounted: the news is read.
        Driver.Click("DidPressBack");
        Player.Frames(30);
        // After the recount the badge is gone.
        Assert.False(Shown<MainMenuFrame>().transform.Find("newsNotifBadge").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    static void PlayFabNewsCount(Action<int> result)
    {
        // Counts unread news through the callback, then runs 2 frames so the count can be
        // reported.
        Lanretor.PlayFab.PlayFabNewsManager.CountNews(result);
        Player.Frames(2);
    }

    [Fact]
    public void J38_MoreGames_ListsGamesAndOpensStorePage()
    {
        Menu(0);
        Driver.Click("DidPressSettings");
        Driver.Click("DidPressMoreGames");
        // The more-games list shows two titles, and pressing an item logs its store page link.
        Player.Frames(10);
        Assert.Contains("text title: Sky Hopper", Driver.Screen());
        Assert.Contains("text title: Cave Diver", Driver.Screen());
        Driver.Click("DidPressItem");
        Assert.Contains(Log, l => l.Contains("https://example.com/cavediver"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J39_Gift_ClaimedOnce()
    {
        Menu(40);
        // The test gift button opens the first gift, and confirming it adds 500 to the 40 held.
        Driver.Click("ClaimGiftTest");
        Player.Frames(3);
        Assert.Contains("text title: A gift for you!", Driver.Screen());
        Driver.Click("DidConfirm");
        Assert.Equal(540, Data.GetCoins());
        // The coin HUD counts up from the total before the gift.
        Player.Wait(1.5f);
        Assert.Equal("540", Shown<CoinFrame>().coinText.text);
        Assert.True(RMGiftManager.Instance.HasClaimedGift("gift-welcome"));
        // The second gift's popup follows; its OK redeems it.
        Assert.Contains("text title: Happy holidays!", Driver.Screen());
        Driver.Click("DidConfirm");
        // Confirming the second gift adds 250 more, for 790.
        Assert.Equal(790, Data.GetCoins());
        // Asking again opens no gift frame and pays nothing.
        Driver.Click("ClaimGiftTest");
        Player.Frames(3);
        Assert.Null(Shown<ReceiveGiftFrame>());
        Assert.Equal(790, Data.GetCoins());
        Assert.Empty(Errors);
    }
}
