/*
 * Drives the booted game through its menus by clicking named buttons, pressing keys and stepping
 * frames, then checks the frame on top, the texts on screen and the saved player data. Each test
 * boots from a save, so the save's tutorial keys, resources, gacha odds and trial info decide
 * which frame appears first; BootWith builds that save as a JSON string. Top, Text and Shown read
 * the live scene by object name, and SteerIntoBankToResults ends a run so a test can reach the
 * results frame. Every test ends by asserting that nothing was logged as an error.
 */
using System;
using System.Linq;
using Characters;
using Lanretor.Events;
using Lanretor.Formats;
using Lanretor.Monetization;
using Lanretor.Social;
using Lanretor.UI;
using RowanMcpaddles;
using Scenes;
using Tutorial;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The menus, settings, coin HUD, shop, character select, gachapon, offers, tutorials and back (J20-J27, J41, J42).</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Both properties look the singleton up on each access, so after a reload or reboot they
    /// return the instance that exists now rather than one captured earlier.
    /// </summary>
    static RMFrameManager Frames => RMFrameManager.Instance;
    static PlayerDataManager Save => PlayerDataManager.Instance;

    /// <summary>Boots on a save with these tutorials done, these PlayerInfo fields and these other PlayerData fields.</summary>
    void BootWith(string info = "", string rest = "", string tutorials = "\"TUT_INITIAL\",\"TUT_GACHA\",\"TUT_RIVR\"")
    {
        // Splices the fragments into one JSON object. info lands inside PlayerInfo after
        // TutorialKeys and rest lands at the top level after PlayerInfo, so each must begin with a
        // comma. For example, BootWith(",\"Resources\":{\"Coins\":100}") gives
        // {"PlayerInfo":{"TutorialKeys":[...],"Resources":{"Coins":100}}}. With no arguments the
        // save has the three tutorial keys done and nothing else.
        WriteSave("{\"PlayerInfo\":{\"TutorialKeys\":[" + tutorials + "]" + info + "}" + rest + "}");
        Boot();
    }

    /// <summary>
    /// The class name of the frame on top, compared against frame type names. It is null when no
    /// frame is shown, for example during a run.
    /// </summary>
    static string Top => Frames.CurrentFrame?.GetType().Name;

    /// <summary>Turns the boat into the bank and runs until the results show.</summary>
    static void SteerIntoBankToResults()
    {
        // A 150 px sideways drag over 5 frames, along the row y = 900, steers the boat toward the
        // bank. RunUntil then waits, with a limit of 900, for the results frame, and a failure
        // message names whichever frame was on top instead.
        Driver.Drag(new Vector2(500, 900), new Vector2(650, 900), 5);
        Assert.True(RunUntil(() => Top == "PostGameFrame", 900), Top);
    }

    static string Text(string name)
    {
        // Several objects can share a name, so this takes the last match. Last throws when nothing
        // matches, so a missing label fails the test.
        return UnityEngine.Object.FindObjectsOfType<Text>().Last(t => t.name == name).text;
    }

    static bool Shown(string name)
    {
        // True when some object with that name is active in the hierarchy; an inactive object, or
        // no object, gives false.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// A new-item count of 2 in PlayerPrefs is enough to show the new-item badge. The daily quest
    /// badge is checked after the first quest reaches its target and the menu frames have been
    /// hidden and shown again, so the badge is evaluated anew.
    /// </summary>
    [Fact]
    public void J20_MainMenu_ShowsItsBadgesAndEachButtonOpensItsFrame()
    {
        PlayerPrefs.SetInt("NewItemCount", 2);
        BootToMenu();
        Assert.Equal("MainMenuFrame", Top);
        Assert.True(Shown("newItemBadgeObject"));
        Assert.True(Shown("newsNotifBadge"));
        Assert.True(Shown("rivrClaimNotif"));
        Assert.False(Shown("rivrUpgradeNotif"));
        Assert.False(Shown("achievementNotifBadge"));
        Assert.False(Shown("dailyQuestNotifBadge"));
        Save.GetDailyQuestAtIndex(0).Progress = Stats.StatManager.Instance.DailyQuest1.Target;
        Frames.HideAll(true);
        Frames.ShowCoinAndMainMenuFrame();
        Assert.True(Shown("dailyQuestNotifBadge"));

        // Each pair is a main-menu button and the frame it must open. HideToIdentifier("mainmenu")
        // returns to the menu after each press, so every button is pressed from the same frame.
        foreach (var (button, frame) in new[] { ("DidPressSettings", "SettingsFrame"), ("DidPressInApp", "InAppFrame"), ("DidPressCharacterSelect", "CharacterSelectFrame"), ("DidPressDailyQuest", "DailyQuestFrame"), ("DidPressAchievement", "AchievementsFrame"), ("DidPressRivr", "RivrFrame"), ("DidPressNews", "NewsFrame") })
        {
            Driver.Click(button);
            Assert.Equal(frame, Top);
            Frames.HideToIdentifier("mainmenu");
        }
        // Play leaves no frame on top, because the run itself is what the screen shows.
        Driver.Click("DidPressPlay");
        Assert.Null(Frames.CurrentFrame);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J21_Settings_TogglesSliderAndSchemeChangeTheSavedSettings()
    {
        BootToMenu();
        Driver.Click("DidPressSettings");
        Player.Frames(2);
        // Sensitivity is shown as a whole number, and a fresh save reads 50.
        Assert.Equal("50", Text("controlSensitivityValue"));

        Driver.Toggle("bgmToggle", false);
        Driver.Toggle("sfxToggle", false);
        // Sliding to 30 stores 0.3 as the drag sensitivity and relabels it as 30, so the saved
        // value is the slider value over 100. One press of the scheme button moves the action
        // scheme to SwipeUp, and its label shows the enum name.
        Driver.Slide("sensitivitySlider", 30);
        Driver.Click("DidPressChangeControlScheme");

        Assert.False(Save.IsBGMOn());
        Assert.False(Save.IsSFXOn());
        Assert.Equal(0.3f, Save.GetDragSensitivity(), 3);
        Assert.Equal("30", Text("controlSensitivityValue"));
        Assert.Equal(ActionControlScheme.SwipeUp, Save.GetActionControlScheme());
        Assert.Equal("SwipeUp", Text("controlSchemeValue"));
        // Saving keeps the settings frame open after 5 frames.
        Driver.Click("SaveData");
        Player.Frames(5);
        Assert.Equal("SettingsFrame", Top);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J21_Settings_ButtonsOpenLinksRestoreLogInAndResetData()
    {
        BootToMenu();
        Driver.Click("DidPressSettings");
        // The policy buttons do not change frames, so the test can only see them through the
        // OpenURL lines they leave in the log.
        Driver.Click("DidPressPrivacyPolicy");
        Driver.Click("DidPressTermsAndConditions");
        Assert.Contains(Log, l => l.Contains("OpenURL: https://lanretor.com/privacy-policy"));
        Assert.Contains(Log, l => l.Contains("OpenURL: https://lanretor.com/terms-conditions"));

        // Restoring purchases answers with a basic modal after a few frames, and Confirm closes
        // it.
        Driver.Click("DidPressRestorePurchases");
        Player.Frames(3);
        Assert.Equal("BasicModalFrame", Top);
        Driver.Click("DidPressConfirm");

        // Logging in reloads the game data; the menu comes back and settings then offer to log out.
        Driver.Click("DidPressFacebook");
        Assert.True(RunUntil(() => Top == "MainMenuFrame" && SystemState() == "Game", 900));
        Assert.True(FacebookManager.Instance.IsLoggedIn);
        Driver.Click("DidPressSettings");
        Player.Frames(2);
        Assert.Equal("Log out", Text("facebookButtonText"));

        // More games opens its own frame, and HideToIdentifier("settings") goes back to settings
        // for the reset.
        Driver.Click("DidPressMoreGames");
        Assert.Equal("MoreGamesFrame", Top);
        Frames.HideToIdentifier("settings");

        // 300 coins are added so the reset has something to clear. The reset modal's Confirm
        // cannot be pressed straight away: the first press is expected to throw. After 5.1 s it
        // can be pressed, and 60 frames later the balance reads 0.
        Save.AddCoins(300);
        Driver.Click("ResetData");
        Assert.Equal("ResetDataModal", Top);
        Assert.Throws<InvalidOperationException>(() => Driver.Click("DidPressConfirm"));
        Player.Wait(5.1f);
        Driver.Click("DidPressConfirm");
        Player.Frames(60);
        Assert.Equal(0, Save.GetCoins());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J22_Credits_ShowTheRollAndCloseOnADoubleTap()
    {
        BootToMenu();
        Driver.Click("DidPressSettings");
        Driver.Click("DidPressCredits");
        Player.Frames(2);
        Assert.Contains("Credits", Text("creditsText"));
        // One tap leaves the credits open even half a second later, but two taps in a row close
        // them and return to settings.
        Driver.Click("DidTap");
        Player.Wait(0.5f);
        Assert.Equal("CreditsFrame", Top);
        Driver.Click("DidTap");
        Driver.Click("DidTap");
        Assert.Equal("SettingsFrame", Top);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J23_CoinHud_CountsUpAfterAGainAndATapOpensTheShop()
    {
        // Starts the save with 100 coins, which the HUD shows at boot.
        BootWith(",\"Resources\":{\"Coins\":100}");
        Assert.Equal("100", Text("coinText"));
        // coinsBeforeGain is set to 100 so the HUD counts from there. AddCoins(500, 0.1f) makes
        // the total 600. At 0.6 s the shown number must lie between 101 and 599, which proves it
        // counts up rather than jumping; a second later it reads 600.
        GameManager.Instance.coinsBeforeGain = 100;
        Save.AddCoins(500, 0.1f);
        Player.Wait(0.6f);
        int shown = int.Parse(Text("coinText"));
        Assert.InRange(shown, 101, 599);
        Player.Wait(1f);
        Assert.Equal("600", Text("coinText"));

        // Tapping the coin HUD opens the shop and records the shop as the place it was opened
        // from.
        Driver.Click("DidPressCoins");
        Assert.Equal("InAppFrame", Top);
        Assert.Equal(ShopItemPurchaseLocation.Shop, GameDataManager.Instance.shopAccessLocation);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J24_Shop_ListsPricesAndAnUnpaidPurchaseShowsPurchaseFailed()
    {
        BootWith(",\"Resources\":{\"Coins\":100,\"PiggyCoins\":250}");
        Driver.Click("DidPressCoins");
        Player.Frames(2);
        // The four coin-pack prices must come back in this order, followed by the piggy bank and
        // coin multiplier prices. The piggy bank label shows the 250 piggy coins from the save.
        Assert.Equal(new[] { "$0.99", "$4.99", "$9.99", "$19.99" }, UnityEngine.Object.FindObjectsOfType<InAppItem>().Select(i => i.price.text));
        Assert.Equal("$2.99", Text("piggyBankPrice"));
        Assert.Equal("250", Text("piggyBankCoins"));
        Assert.Equal("$3.99", Text("coinMultiplierPrice"));

        // With no purchase set to succeed, buying fails on all three routes: a coin pack, the
        // piggy bank and the bundle. Each one lands on the failed frame, and coins, piggy coins
        // and capsules stay as they were.
        UnityEngine.Object.FindObjectsOfType<InAppItem>()[0].GetComponentInChildren<Button>().Press();
        Player.Frames(2);
        Assert.Equal("PurchaseFailedFrame", Top);
        Driver.Key(KeyCode.Escape);
        Driver.Click("DidPressPiggyBank");
        Player.Frames(2);
        Assert.Equal("250 coins inside", Text("quantity"));
        Driver.Click("DidPressBuy");
        Assert.Equal("PurchaseFailedFrame", Top);
        // Two Escapes close the failed frame and then the piggy bank frame, which leaves the shop,
        // where the bundle button is.
        Driver.Key(KeyCode.Escape);
        Driver.Key(KeyCode.Escape);
        Driver.Click("DidPressBuyBundleButton");
        Assert.Equal("PurchaseFailedFrame", Top);
        Assert.Equal(0, GachaManager.Instance.GetGachapons());
        Assert.Equal(100, Save.GetCoins());
        Assert.Equal(250, Save.GetPigCoins());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J24_PaidPurchases_GrantEachKindOnce()
    {
        BootWith(",\"Resources\":{\"PiggyCoins\":250}");
        Driver.Click("DidPressCoins");
        Player.Frames(2);

        // Only the next purchase of coins_small succeeds. The thank-you frame shows +1,000 with a
        // separator. 2.5 s after Back, both the save and the HUD read 1000, and the HUD shows no
        // separator.
        StoreStandIn.SucceedNextPurchase("coins_small");
        UnityEngine.Object.FindObjectsOfType<InAppItem>()[0].GetComponentInChildren<Button>().Press();
        Player.Frames(2);
        Assert.Equal("ThankYouFrame", Top);
        Assert.Equal("+1,000", Text("coinsText"));
        Driver.Click("DidPressBack");
        Player.Wait(2.5f);
        Assert.Equal(1000, Save.GetCoins());
        Assert.Equal("1000", Text("coinText"));

        // The doubler is bought as soon as its button is pressed, and once back in the shop its
        // price label reads Activated.
        StoreStandIn.SucceedNextPurchase("coin_doubler");
        Driver.Click("DidPressCoinMultiplier");
        Assert.True(Save.IsCoinMultiplierBought());
        Driver.Click("DidPressBack");
        Assert.Equal("Activated", Text("coinMultiplierPrice"));

        // Buying the piggy bank moves its 250 coins into the balance: 1000 + 250 = 1250. The pig
        // empties to 0, and the shop is back on top 2 s later.
        StoreStandIn.SucceedNextPurchase("piggy_bank");
        Driver.Click("DidPressPiggyBank");
        Driver.Click("DidPressBuy");
        Player.Wait(2f);
        Assert.Equal("InAppFrame", Top);
        Assert.Equal(1250, Save.GetCoins());
        Assert.Equal(0, Save.GetPigCoins());

        // Each product is bought directly through the purchase manager. The shop is restored
        // between purchases so each one starts from the same frame. Afterwards the character, the
        // skin and the bundle each unlock what they name, and the bundle unlocks bear.
        foreach (string product in new[] { "char_otter", "skin_frog_cap", "bundle_bear" })
        {
            StoreStandIn.SucceedNextPurchase(product);
            PurchaseManager.Instance.Purchase(product);
            Player.Frames(2);
            Frames.HideToIdentifier("inapp");
        }
        Assert.True(Save.IsCharacterPurchased("otter"));
        Assert.True(Save.CharacterSkinUnlocked("frog", "cap"));
        Assert.True(Save.IsCharacterPurchased("bear"));

        // The promo bundle opens the capsule reward frame and grants no coins, so the balance
        // stays at 1250.
        StoreStandIn.SucceedNextPurchase("promo.bundle.1");
        Driver.Click("DidPressBuyBundleButton");
        Player.Frames(2);
        Assert.Equal("GachaponOpenRewardFrame", Top);
        Assert.Equal(1250, Save.GetCoins());

        // A piggy bank purchase delivered with no piggy bank frame open still pays the pig out.
        Save.AddPigCoins(100);
        // The total is 1250 coins plus 100 pig coins, which is 1350. The payout must move all of
        // it into coins even though no piggy bank frame is open.
        double total = Save.GetCoins() + Save.GetPigCoins();
        StoreStandIn.SucceedNextPurchase("piggy_bank");
        PurchaseManager.Instance.Purchase("piggy_bank");
        Player.Frames(2);
        Assert.Equal(total, Save.GetCoins());
        Assert.Equal(0, Save.GetPigCoins());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J25_CharacterSelect_SelectsAnOwnedCharacterAndSendsPurchasesToTheStore()
    {
        BootToMenu();
        // otter is marked as owned through the gachapon so it can be selected. The select screen
        // opens on Rowan, which is already selected.
        Save.SetCharacterPurchased("otter", true, UnlockMethod.Gachapon);
        Driver.Click("DidPressCharacterSelect");
        Player.Frames(2);
        Assert.Equal("Rowan", Text("nameText"));
        Assert.True(Shown("selectedObject"));

        // Next character and then next skin shows Cap Otter, a skin that is not owned, so the
        // select button is hidden. Previous skin goes back to plain Otter, which can be selected.
        Driver.Click("DidPressNextCharacter");
        Driver.Click("DidPressNextSkin");
        Assert.Equal("Cap Otter", Text("nameText"));
        Assert.False(Shown("DidPressSelect"));
        Driver.Click("DidPressPreviousSkin");
        Assert.Equal("Otter", Text("nameText"));
        Driver.Click("DidPressSelect");
        Player.Frames(2);
        // Selecting writes the key both to the save and to the running game manager's current
        // character.
        Assert.Equal("otter", Save.GetSelectedCharacterKey());
        Assert.Equal("otter", ((ChaserGameManager)GameManager.Instance).currentCharacter);
        Assert.True(Shown("selectedObject"));

        // The next character, beaver, is not owned and shows its price. Buying it without a
        // successful purchase fails and leaves it locked.
        Driver.Click("DidPressNextCharacter");
        Assert.Equal("$1.99", Text("priceText"));
        Driver.Click("DidPressBuy");
        Assert.Equal("PurchaseFailedFrame", Top);
        Assert.False(Save.IsCharacterPurchased("beaver"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J26_Gachapon_SpendsCoinsForACapsuleAndUnlocksItsReward()
    {
        // 600 coins buy one 500-coin capsule and leave 100. That is not enough for a second
        // capsule, so the test later expects the buy button press to throw.
        BootWith(",\"Resources\":{\"Coins\":600}");
        Driver.Click("DidPressCharacterSelect");
        Driver.Click("DidPressGachapon");
        Player.Frames(2);
        Assert.Equal("500", Text("costText"));
        Driver.Click("DidPressBuy");
        Player.Frames(2);

        Assert.Equal("GachaponOpenRewardFrame", Top);
        Assert.Equal(100, Save.GetCoins());
        Assert.NotEmpty(Text("rewardText"));
        // After one capsule from a fresh save, the epic counter stands at 1. The reward is new, so
        // the duplicate mark stays hidden.
        RMGachaponOdds odds = Save.SaveData.PlayerInfo.GachaOdds;
        Assert.Equal(1, odds.EpicFreebieCount);
        Assert.False(Shown("duplicateObject"));

        Driver.Click("DidPressOk");
        Player.Frames(2);
        Assert.Equal("GachaponFrame", Top);
        Assert.Throws<InvalidOperationException>(() => Driver.Click("DidPressBuy"));
        Assert.Equal(100, Save.GetCoins());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J26_Gachapon_RarePityGivesARareAndADuplicatePaysIntoThePiggyBank()
    {
        // The save holds a rare counter of 5 and an epic counter of 3. Every rare character and
        // every rare accessory is then unlocked, so whatever rare the capsule gives has to be a
        // duplicate.
        BootWith(",\"Resources\":{\"Coins\":500},\"GachaOdds\":{\"CommonAccOdds\":40,\"CommonCharOdds\":40,\"RareAccOdds\":8,\"RareCharOdds\":6,\"EpicAccOdds\":4,\"EpicCharOdds\":2,\"RareFreebieCount\":5,\"EpicFreebieCount\":3}");
        RandomizedOddsList odds = Data.Load<RandomizedOddsList>("RandomizedOddsList.json");
        foreach (CharacterSkinRarityItem item in odds.characters.Where(i => i.rarity == CharacterRarity.Rare))
        {
            Save.SetCharacterPurchased(item.characterKey, true, UnlockMethod.Gachapon);
        }
        foreach (CharacterSkinRarityItem item in odds.accessories.Where(i => i.rarity == CharacterRarity.Rare))
        {
            Save.AddAccessoryKey(item.characterKey, item.skinKey, UnlockMethod.Gachapon);
        }
        Driver.Click("DidPressCharacterSelect");
        Driver.Click("DidPressGachapon");
        Driver.Click("DidPressBuy");
        Player.Frames(2);

        // The capsule came out Rare. It reset the rare counter from 5 to 0, while the epic counter
        // rose from 3 to 4, and the duplicate paid 150 coins into the piggy bank.
        Assert.Equal("Rare", Text("rarityText"));
        Assert.Equal(0, Save.SaveData.PlayerInfo.GachaOdds.RareFreebieCount);
        Assert.Equal(4, Save.SaveData.PlayerInfo.GachaOdds.EpicFreebieCount);
        Assert.True(Shown("duplicateObject"));
        Assert.Equal(150, Save.GetPigCoins());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J27_TrialOffer_StartsATrialOrIsDeclined()
    {
        // With GamesUntilTrial at 0, boot opens the trial offer for Bear. Close declines it and
        // sets the counter to the reject value.
        BootWith(rest: ",\"TrialInfo\":{\"GamesUntilTrial\":0}");
        Assert.Equal("TrialFrame", Top);
        Assert.Equal("Bear", Text("trialName"));
        Driver.Click("DidPressClose");
        Assert.Equal("MainMenuFrame", Top);
        Assert.Equal(Balance.TRIAL_COUNTER_REJECT, Save.SaveData.TrialInfo.GamesUntilTrial);

        // The counter is set back to 0 and the menu is shown again, so the offer returns. Starting
        // the trial makes bear the trial character, sets the counter to the accept value and goes
        // straight into a run with no frame on top.
        Frames.HideAll(true);
        Save.SaveData.TrialInfo.GamesUntilTrial = 0;
        Frames.ShowCoinAndMainMenuFrame();
        Player.Frames(2);
        Driver.Click("DidStartTrial");
        Player.Frames(2);
        Assert.True(Save.IsRunningTrial());
        Assert.Equal("bear", Save.GetTrialSkinItem().characterKey);
        Assert.Equal(Balance.TRIAL_COUNTER_ACCEPT, Save.SaveData.TrialInfo.GamesUntilTrial);
        Assert.Null(Frames.CurrentFrame);

        // Home on a trial's results asks to end the trial over them; keeping on brings the results rows back.
        Player.Wait(3f);
        SteerIntoBankToResults();
        Player.Wait(3f);
        Driver.Click("DidPressHome");
        // The screen text is searched for "button" followed by a name, which tells which buttons
        // the results screen currently shows.
        string screen = Driver.Screen();
        Assert.Contains("button DidPressEndTrial", screen);
        Assert.DoesNotContain("button DidPressHome", screen);
        Assert.DoesNotContain("button DidPressRestart", screen);
        Driver.Click("DidPressKeepPlaying");
        Assert.Contains("button DidPressHome", Driver.Screen());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J27_BundleOffer_FollowsAFinishedTrialAndGoesToTheStore()
    {
        // A save in which bear was already tried boots straight into the character bundle offer.
        // Showing that offer turns the bundle-offer flag off.
        BootWith(rest: ",\"TrialInfo\":{\"HasTried\":true,\"TrialCharacter\":{\"characterKey\":\"bear\",\"skinKey\":\"default\"}}");
        Assert.Equal("CharacterBundleFrame", Top);
        Assert.False(Save.ShowBundleOffer());
        Assert.Equal("$3.99", UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "priceText").text);
        // The buy button is a spawned object named BuyBundle(Clone). With no successful purchase
        // set, buying fails and bear stays locked.
        Driver.Click("BuyBundle(Clone)");
        Player.Frames(2);
        Assert.Equal("PurchaseFailedFrame", Top);
        Assert.False(Save.IsCharacterPurchased("bear"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J41_FirstRun_ShowsTheTutorialPlayFrameAndStartsTheInitialTutorial()
    {
        // An empty save with no tutorial keys opens on the tutorial play frame. Play starts
        // TUT_INITIAL and leaves no frame on top.
        Boot();
        Assert.Equal("TutorialPlayFrame", Top);
        Driver.Click("DidPressPlay");
        Player.Frames(10);
        Assert.Null(Frames.CurrentFrame);
        Assert.True(TutorialManager.Instance.hasTutorial);
        Assert.Equal("TUT_INITIAL", GameDataManager.Instance.currentTutorialActive);

        // Dying before the tap prompt, then Home, Play, tap and dying again completes the tutorial once.
        foreach (bool tap in new[] { false, true })
        {
            Player.Wait(3f);
            // tap is false on the first pass and true on the second. So Home first returns to the
            // tutorial play frame, where Play restarts the tutorial, and then returns to the main
            // menu.
            if (tap)
            {
                Assert.True(RunUntil(() => Shown("tapButton"), 300));
                Driver.Click("tapButton");
            }
            SteerIntoBankToResults();
            Player.Wait(3f);
            Driver.Click("DidPressHome");
            Assert.True(RunUntil(() => Top == (tap ? "MainMenuFrame" : "TutorialPlayFrame"), 900), Top);
            if (!tap)
            {
                Driver.Click("DidPressPlay");
            }
        }
        // The key is earned at the last step, after the run counted as the tutorial.
        DeltaDNA.GameEvent completed = Assert.Single(DeltaDNA.DDNA.Instance.RecordedEvents, e => e.Name == "tutorialCompleted");
        Assert.True(Save.IsTutorialKeyAdded("TUT_INITIAL"));
        // The recorded analytics events must hold exactly one tutorial completion with a positive
        // duration, and the last run-ended event must be flagged as a tutorial run.
        Assert.True(Convert.ToInt64(completed.Parameters["duration"]) > 0);
        Assert.Equal(true, DeltaDNA.DDNA.Instance.RecordedEvents.Last(e => e.Name == "runEnded").Parameters["isTutorial"]);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J41_GachaTutorial_CutsOutEachButtonInTurnAndEarnsItsKey()
    {
        // With only TUT_INITIAL done and 500 coins, the gacha tutorial starts at boot. The
        // material is kept so the last check reads the same cutout, which starts at x 0.5 with
        // radius 0.092.
        BootWith(",\"Resources\":{\"Coins\":500}", tutorials: "\"TUT_INITIAL\"");
        Material cutout = UnityEngine.Object.FindObjectOfType<TutorialCutout>().material;
        Assert.True(TutorialManager.Instance.hasTutorial);
        Assert.Equal(0.092f, cutout.GetFloat("_CircleCutoutRadius"));
        Assert.Equal(0.5f, cutout.GetFloat("_CircleCenterX"));

        // The tutorial locks nothing: a run can be played, and the gachapon left, before a capsule is bought.
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 300));
        Player.Wait(3f);
        SteerIntoBankToResults();
        Player.Wait(3f);
        Driver.Click("DidPressHome");
        Assert.True(RunUntil(() => Top == "MainMenuFrame", 900), Top);
        Assert.Equal("TUT_GACHA", GameDataManager.Instance.currentTutorialActive);
        // The reload after the run goes on with the running tutorial rather than starting it again.
        Assert.Single(DeltaDNA.DDNA.Instance.RecordedEvents, e => e.Name == "tutorialStarted");
        Driver.Click("DidPressCharacterSelect");
        Player.Frames(2);
        Driver.Click("DidPressGachapon");
        Player.Frames(2);
        // Leaving the gachapon with Back and coming in again keeps the tutorial running. Buying
        // the capsule ends it, adds TUT_GACHA and shrinks the cutout radius to 0.
        Driver.Click("DidPressBack");
        Player.Frames(2);
        Driver.Click("DidPressGachapon");
        Player.Frames(2);
        Driver.Click("DidPressBuy");
        Player.Frames(2);

        Assert.False(TutorialManager.Instance.hasTutorial);
        Assert.True(Save.IsTutorialKeyAdded("TUT_GACHA"));
        Assert.Equal(0f, cutout.GetFloat("_CircleCutoutRadius"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J41_RivrTutorial_TakesTheFirstRivrPressAndButtonLocksHoldTheKeyedButtons()
    {
        // With TUT_INITIAL and TUT_GACHA done, the first Rivr press starts the rivr tutorial
        // instead of opening the frame, so the menu stays on top.
        BootWith(tutorials: "\"TUT_INITIAL\",\"TUT_GACHA\"");
        Driver.Click("DidPressRivr");
        Assert.True(TutorialManager.Instance.hasTutorial);
        Assert.Equal("MainMenuFrame", Top);
        // Until the tutorial lets them, only the button it points at can be pressed.
        Assert.Throws<InvalidOperationException>(() => Driver.Click("DidPressPlay"));
        Assert.Throws<InvalidOperationException>(() => Driver.Click("DidPressCharacterSelect"));
        // The second Rivr press, on the button the tutorial points at, opens the Rivr frame.
        Driver.Click("DidPressRivr");
        Player.Frames(2);
        Assert.Equal("RivrFrame", Top);

        // Pressing the default item ends the tutorial, after which character select can be pressed
        // again.
        Frames.CurrentFrame.GetComponentsInChildren<RivrItem>().First(i => i.key == "default").itemButton.Press();
        Player.Frames(2);
        Assert.False(TutorialManager.Instance.hasTutorial);
        Frames.HideToIdentifier("mainmenu");
        Driver.Click("DidPressCharacterSelect");
        Assert.Equal("CharacterSelectFrame", Top);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J42_Back_ClosesEveryMenuFrameAndOnTheMainMenuAsksToQuit()
    {
        BootToMenu();
        // Each entry opens one frame over the menu, passing the arguments that frame needs. The
        // capsule reward frame gets a rarity added first so it has something to show.
        Action[] shows =
        {
            Frames.ShowSettings, Frames.ShowCredits, Frames.ShowInAppFrame, Frames.ShowPiggyBankFrame, Frames.ShowCharacterSelect,
            Frames.ShowGachaponFrame, Frames.ShowThankYouFrame, Frames.ShowResetDataModal, Frames.ShowAchievements, Frames.ShowDailyQuest,
            Frames.ShowRivr, Frames.ShowNews, Frames.ShowMoreGames, Frames.ShowWatchAdQuest,
            () => Frames.ShowCharacterStats(GameDataManager.Instance.CharacterList.GetAll()[0]),
            () => Frames.ShowPurchaseFailed("failed"),
            () => Frames.ShowBasicModal("text", "OK"),
            () => Frames.ShowTwoButtonFrame("text", "Yes", "No", ok => { }),
            () => Frames.Show<TrialFrame>().ShowTrialCharacter(new CharacterSkinItem { characterKey = "bear", skinKey = "default" }),
            () => Frames.Show<CharacterBundleFrame>().LoadCharacter(new CharacterSkinItem { characterKey = "bear", skinKey = "default" }, new CharacterSkinItem { characterKey = "bear", skinKey = "bundle" }),
            () => { GachaManager.Instance.AddRarity(GachaponRarity.Common_Acc); Frames.ShowGachaponOpenRewardFrame(); },
        };
        foreach (Action show in shows)
        {
            show();
            Player.Frames(2);
            string shown = Top;
            Driver.Key(KeyCode.Escape);
            Player.Wait(0.3f);
            // After Escape and 0.3 s the main menu must be back on top, and the failure message
            // names the frame that stayed.
            Assert.True(Top == "MainMenuFrame", shown + " stayed on back: " + Top);
        }

        // Back on the results goes home; the game frame under them does not pause.
        Driver.Click("DidPressPlay");
        Player.Wait(3f);
        SteerIntoBankToResults();
        // Escape on the results must not open the pause frame. It goes home instead, and once the
        // menu is back the time scale is 1 again.
        Driver.Key(KeyCode.Escape);
        Assert.NotEqual("PauseFrame", Top);
        Assert.True(RunUntil(() => Top == "MainMenuFrame" && GameManager.Instance != null, 900), Top);
        Assert.Equal(1f, Time.timeScale);

        // Escape on the main menu itself asks whether to quit, and confirming logs
        // Application.Quit.
        Driver.Key(KeyCode.Escape);
        Assert.Equal("TwoButtonModalFrame", Top);
        Assert.Equal("Are you sure you want to quit?", Text("desc"));
        Driver.Click("DidConfirm");
        Assert.Contains("Application.Quit", Log);
        Assert.Empty(Errors);
    }
}
