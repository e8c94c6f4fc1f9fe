/*
 * Exercises the server, promo and Facebook managers from the menu. Promo sets are fetched and
 * bought against their purchase limit, and a Facebook login or a cancelled login raises its event
 * and links the profile name. With the server offline, saves still reach the device file while
 * server-backed requests get no answer. Each fetch reports through a callback, so the tests store
 * the result in that callback and wait for it with RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Lanretor.Data;
using Lanretor.Events;
using Lanretor.PlayFab;
using Lanretor.Social;
using PlayFab;
using PlayFab.ClientModels;
using Scenes;
using UnityEngine;
using Xunit;

/// <summary>The server and Facebook wrappers as the game's own managers use them.</summary>
public class ServiceTests : GameTest
{
    static PlayerDataManager Players => PlayerDataManager.Instance;

    /// <summary>
    /// The first active component of that type, or null when none is shown.
    /// </summary>
    static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    [Fact]
    public void J40_PromoSets_AreIngestedAndSoldOutAtTheirPurchaseLimit()
    {
        BootToMenu();
        List<PlayFabPromoItemSet> sets = null;
        // The callback runs later, so the test waits for sets to be filled.
        RMPromoManager.Instance.FetchPromos((manager, fetched) => sets = fetched);
        Assert.True(RunUntil(() => sets != null, 10));
        PlayFabPromoItemSet set = Assert.Single(sets);
        Assert.Equal("set-winter", set.setID);
        Assert.Equal(new[] { "promo.bundle.1" }, set.activeItems);
        Assert.Equal(5000, PlayFabPromoManager.Instance.availablePromoItemsDict["promo.bundle.1"].contents[0].quantity);
        RMPromoSetData saved = Assert.Single(Players.SaveData.PromoDataList);
        Assert.Equal("set-winter", saved.SetID);
        Assert.Equal("promo.bundle.1", Assert.Single(saved.Items).ProductID);

        // The set allows one purchase: once bought, it is still listed but has nothing left on sale.
        RMPromoManager.Instance.PurchasePromoItem("set-winter", "promo.bundle.1", DateTime.Now);
        sets = null;
        RMPromoManager.Instance.FetchPromos((manager, fetched) => sets = fetched);
        Assert.True(RunUntil(() => sets != null, 10));
        Assert.Empty(Assert.Single(sets).activeItems);
        Assert.Equal(1, RMPromoManager.Instance.TimesPurchased("promo.bundle.1"));
        Assert.Single(Players.SaveData.PromoDataList);
        Assert.Empty(Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J5_FacebookLogin_RaisesFBLoggedIn_OrAnErrorWhenCancelled(bool cancel)
    {
        BootToMenu();
        int loggedIn = 0, failed = 0;
        EventManager.Instance.AddListener<FBLoggedIn>(e => loggedIn++);
        EventManager.Instance.AddListener<FBLoggedInError>(e => failed++);
        // Decides whether the next login is cancelled.
        FB.CancelLogin = cancel;

        RMFBManager.Instance.LoginFB();
        Assert.True(RunUntil(() => loggedIn + failed > 0, 10));
        Assert.Equal(cancel ? 0 : 1, loggedIn);
        Assert.Equal(cancel ? 1 : 0, failed);
        Assert.Equal(!cancel, FacebookManager.Instance.IsLoggedIn);

        // A login links the server account, which then carries the Facebook name.
        if (!cancel)
        {
            Player.Frames(5);
            string name = null;
            // Both the success and the error callback write name, so the wait ends either way. An
            // error text then fails the comparison with the Facebook name.
            PlayFabManager.Instance.FetchProfileName(PlayFabManager.Instance.PlayFabId, (m, n) => name = n, (m, e) => name = e);
            Assert.True(RunUntil(() => name != null, 10));
            Assert.Equal(FB.LocalUserName, name);
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void J6_Offline_SavesStayOnTheDeviceAndFetchesFail_UntilTheServerIsBack()
    {
        // The server is offline before boot, so the session starts without a connection.
        PlayFabServer.Offline = true;
        BootToMenu();
        PlayFabSyncManager sync = PlayFabSyncManager.Instance;
        Assert.False(sync.IsOnline());

        Players.AddCoins(10, -1f);
        // The device save sits in the persistent data folder as "save", the slot number and
        // ".json". Its coins match the manager's after the change.
        string file = Path.Combine(Application.persistentDataPath, "save" + sync.saveDataSlot + ".json");
        Assert.Equal(Players.GetCoins(), ((PlayerData)DataManager.Instance.FromJson(File.ReadAllText(file))).PlayerInfo.Resources.Coins);

        bool answered = false;
        // Three server-backed requests made offline. None of them answers within 10 frames, and no
        // gift or promo data is stored.
        Players.GetLeaderBoardsGlobal((m, entries) => answered = true);
        Shown<MainMenuFrame>().ClaimGiftTest();
        RMPromoManager.Instance.FetchPromos((m, sets) => answered = true);
        Player.Frames(10);
        Assert.False(answered);
        Assert.Null(Shown<ReceiveGiftFrame>());
        Assert.Empty(Players.SaveData.GiftDataList);
        Assert.Empty(Players.SaveData.PromoDataList);

        // Back online, one more save gives the sync manager the chance to report online within 20
        // frames.
        PlayFabServer.Offline = false;
        Players.AddCoins(10, -1f);
        Assert.True(RunUntil(() => sync.IsOnline(), 20));
        Assert.Empty(Errors);
    }
}
