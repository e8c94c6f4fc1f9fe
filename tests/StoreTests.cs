using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using Lanretor.Ads;
using Scenes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop's purchases, analytics and rewarded ads through the store, DeltaDNA and Facebook wrappers.</summary>
public class StoreTests : GameTest
{
    static PlayerDataManager Players => PlayerDataManager.Instance;

    /// <summary>
    /// Returns the first loaded object of that type, or null, so a null result means that frame is
    /// not showing.
    /// </summary>
    static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Opens the shop from the main menu.</summary>
    static void OpenShop()
    {
        Driver.Click("DidPressInApp");
        // Fails the test if no shop row appears within the limit given to RunUntil.
        Assert.True(RunUntil(() => Shown<InAppItem>() != null, 30));
    }

    /// <summary>Presses the buy button of the shop row that sells this many coins.</summary>
    static void BuyCoins(int quantity)
    {
        // Single throws unless exactly one row shows this quantity, so a missing or duplicated
        // pack also fails the test.
        InAppItem row = UnityEngine.Object.FindObjectsOfType<InAppItem>().Single(i => i.quantity.text == quantity.ToString());
        row.transform.Find("DidPressBuyButton").GetComponent<Button>().Press();
        // One step lets the press be handled before the caller goes on.
        Player.Step();
    }

    [Fact]
    public void J24_PaidPurchaseTheServerCannotValidate_ShowsPurchaseFailedAndGrantsNothing()
    {
        BootToMenu();
        double coins = Players.GetCoins();
        OpenShop();
        PlayFab.PlayFabServer.Offline = true;
        StoreStandIn.SucceedNextPurchase("coins_small");

        BuyCoins(1000);
        Player.Frames(5);
        PurchaseFailedFrame failed = Shown<PurchaseFailedFrame>();
        Assert.NotNull(failed);
        Assert.Equal("Could not reach the server to validate the purchase.", failed.message.text);
        // Coins and the bought count stay at their starting values, so a failed validation grants
        // nothing.
        Assert.Equal(coins, Players.GetCoins());
        Assert.Equal(0, Players.GetInAppsBoughtQuantity());
        Assert.Null(Shown<ThankYouFrame>());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J24_PaidCoinPack_GrantsItsCoinsOnce()
    {
        BootToMenu();
        double coins = Players.GetCoins();
        OpenShop();

        // Only this one purchase is set to succeed, which is why the second press below is
        // expected to fail.
        StoreStandIn.SucceedNextPurchase("coins_small");
        BuyCoins(1000);
        Assert.True(RunUntil(() => Shown<ThankYouFrame>() != null, 10));
        // Starting from 500 coins, the balance must read exactly 1500.
        Assert.Equal(coins + 1000, Players.GetCoins());
        Assert.Equal(1, Players.GetInAppsBoughtQuantity());

        // The next press is not paid for: nothing more is granted.
        Player.Frames(30);
        BuyCoins(1000);
        Player.Frames(5);
        Assert.NotNull(Shown<PurchaseFailedFrame>());
        Assert.Equal(coins + 1000, Players.GetCoins());
        Assert.Equal(1, Players.GetInAppsBoughtQuantity());
        // Single over both presses proves the unpaid press recorded no second transaction.
        GameEvent transaction = Assert.Single(DDNA.Instance.RecordedEvents, e => e.Name == "transaction");
        Assert.Equal("coinBundlePurchased", transaction.Parameters["transactionName"]);
        // Likewise exactly one Facebook purchase line is logged, for the paid press.
        Assert.Single(Log, m => m.StartsWith("[FB] LogPurchase 0.99 USD"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J44_MenuPress_RecordsItsDeltaDNAAndFacebookEvents()
    {
        BootToMenu();
        // Coins and the collected-coin stat are set before any press, ahead of the actions checked
        // below.
        Players.AddCoins(2000, -1f);
        Stats.StatManager.Instance.Trigger(Stats.StatTriggers.CollectCoin, 100);
        Driver.Click("DidPressAchievement");

        // Single proves the achievement press recorded one uiInteraction and nothing else under
        // that name.
        GameEvent e = Assert.Single(DDNA.Instance.RecordedEvents, ev => ev.Name == "uiInteraction");
        Assert.Equal("Achievements", e.Parameters["uiName"]);
        Assert.Equal("Home", e.Parameters["uiLocation"]);
        Assert.Equal("MenuButton", e.Parameters["uiType"]);
        Assert.Equal("Tap", e.Parameters["uiAction"]);
        Assert.Single(Log, m => m.StartsWith("[FB] LogAppEvent uiInteraction {") && m.Contains("\"uiName\":\"Achievements\""));

        // Actions that record their own event: an achievement done and claimed, a gift, a quest slot,
        // a capsule and a shared Rivr post.
        Player.Frames(30);
        Driver.Click("claimButton");
        Driver.Click("DidPressBack");
        Player.Frames(20);
        Driver.Click("ClaimGiftTest");
        Player.Frames(3);
        Driver.Click("DidConfirm");
        Driver.Click("DidPressDailyQuest");
        Player.Frames(30);
        Driver.Click("OnSlotUnlock");
        Driver.Click("DidPressBack");
        Player.Frames(20);
        Driver.Click("DidPressCharacterSelect");
        Driver.Click("DidPressGachapon");
        Driver.Click("DidPressBuy");
        RivrDataManager.Instance.AddRivrPost("default", "shot1");
        // Writes a real PNG to the path for this key so the profile has an image file to show and
        // share.
        System.IO.File.WriteAllBytes(RivrDataManager.Instance.GetURLForIMGKey("shot1"), new Texture2D(4, 4).EncodeToPNG());
        RowanMcpaddles.RMFrameManager.Instance.ShowRivrProfile("default");
        Player.Frames(5);
        Shown<RivrProfileImageItem>().transform.Find("DidPressShare").GetComponent<Button>().Press();
        // Each action must appear both as a DeltaDNA event and as a Facebook log line of the same
        // name.
        foreach (string name in new[] { "achievementCompleted", "achievementRewardClaimed", "giftClaimed", "questUpgradePurchased", "gachaponPurchased", "socialMediaShared" })
        {
            Assert.Contains(DDNA.Instance.RecordedEvents, ev => ev.Name == name);
            Assert.Contains(Log, m => m.StartsWith("[FB] LogAppEvent " + name + " "));
        }
        Assert.Empty(Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J35_RewardedAd_ClosesCompleted_OrReportsItsFailure(bool fail)
    {
        BootToMenu();
        DeltaDNAAdManager ads = DeltaDNAAdManager.Instance;
        // Nullable so that "never closed" is told apart from "closed without completing".
        bool? completed = null;
        string error = null;
        ads.ClosedRewardedVideoAd += c => completed = c;
        ads.FailedToShowRewardedVideoAd += e => error = e;
        if (fail)
        {
            AdsStandIn.FailNextAd("No fill");
        }

        ads.ShowRewardedVideoAd();
        Assert.Null(completed);
        Player.Frames(AdsStandIn.ShowFrames);
        // On failure the close event never fires, so completed stays null and only the error is
        // set.
        Assert.Equal(fail ? null : true, completed);
        Assert.Equal(fail ? "No fill" : null, error);
        Assert.Empty(Errors);
    }
}
