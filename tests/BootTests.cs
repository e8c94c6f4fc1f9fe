/*
 * Drives the game from boot through the SystemRoot state machine's reloads the way a player would,
 * by clicking handlers, pressing keys and advancing frames or seconds. It then checks which states
 * were entered, which frames are shown, and what player data, files and analytics survive each
 * reload. States() rebuilds the ordered history of entered states from the log. RunThrough
 * compares only the states entered after a cause with an expected sequence and also requires the
 * machine to rest in the last of them. Tests start either from a fresh boot or from a save written
 * first, and most end by asserting that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using Lanretor.Data;
using Lanretor.Events;
using Lanretor.PlayFab;
using PlayFab;
using PlayFab.ClientModels;
using Lanretor.UI;
using RowanMcpaddles;
using Scenes;
using UnityEngine;
using UniversalEvents;
using Xunit;

/// <summary>The start and the SystemRoot state machine's reloads (J1-J6), as a player drives them.</summary>
public class BootTests : GameTest
{
    /// <summary>
    /// Each state the machine enters leaves a log line that starts with this prefix and ends with "
    /// entered". States() cuts off both parts and keeps only the state name.
    /// </summary>
    const string Entered = "SystemRoot::SystemFsm state ";

    /// <summary>
    /// The instance is read again on each access. A value captured before a reload can therefore be
    /// compared with a later read to show whether the same instance survived.
    /// </summary>
    static PlayerDataManager Players => PlayerDataManager.Instance;

    /// <summary>The states entered so far, in order.</summary>
    List<string> States()
    {
        // The log keeps its order and its duplicates, so the list is the full entry history. For
        // example, "SystemRoot::SystemFsm state Game entered" becomes "Game", and repeated reload
        // cycles show up as repeated names.
        return Log.Where(l => l.StartsWith(Entered)).Select(l => l.Substring(Entered.Length).Replace(" entered", "")).ToList();
    }

    /// <summary>Does the cause, then runs until the machine has entered these states since and rests in the last one.</summary>
    void RunThrough(System.Action cause, int maxFrames, params string[] states)
    {
        // Counting the states first lets the check skip everything entered earlier, so one
        // expected sequence holds whatever the boot history was.
        int start = States().Count;
        cause();
        // Both parts of the condition are needed. The new states must match the expected list
        // exactly, with nothing extra in between, and the current state must equal the last one,
        // so a machine that passed through and moved on fails. On a timeout, the message shows the
        // new states and the current state.
        bool done = RunUntil(() => States().Skip(start).SequenceEqual(states) && SystemState() == states.Last(), maxFrames);
        Assert.True(done, string.Join(",", States().Skip(start)) + " / " + SystemState());
        Player.Frames(10);
    }

    static string Shown()
    {
        // Gives the class names in the order the frame manager lists them, for example
        // "CoinFrame,MainMenuFrame". Callers compare this whole string, so the order matters.
        return string.Join(",", RMFrameManager.Instance.ShownFrames.Select(f => f.GetType().Name));
    }

    static bool LoadingHidden()
    {
        // True only when both loading screens are inactive: the "root" child of the loading scene
        // and the frame manager's own loading screen. A LoadingSceneRoot must exist, because
        // FindObjectOfType returns null otherwise and .transform would throw.
        return !Object.FindObjectOfType<LoadingSceneRoot>().transform.Find("root").gameObject.activeSelf && !RMFrameManager.Instance.loadingScreen.activeSelf;
    }

    /// <summary>
    /// The parameter is fully qualified because DeltaDNA also has a GameEvent type (used in J44),
    /// so the short name would be ambiguous under both usings.
    /// </summary>
    static void Trigger(Lanretor.Events.GameEvent e)
    {
        EventManager.Instance.TriggerEvent(e);
    }

    [Fact]
    public void J1_Boot_FreshSave_ShowsTheTutorialPlayFrame()
    {
        Boot();
        // With no save written, boot passes through all four start states and lands on the first
        // tutorial instead of the menu.
        Assert.Equal(new[] { "Splash", "MainLoad", "TransitionLoad", "Game" }, States());
        Assert.Equal("TutorialPlayFrame", Shown());
        Assert.True(LoadingHidden());
        Assert.True(GameDataManager.Instance.IsInitialTutorialActive);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J1_Boot_FirstTutorialDone_ShowsMainMenuAndCoinFrames_AndStartsTheGachaTutorial()
    {
        // The argument names a tutorial key that already counts as done. The test then expects the
        // menu, plus the gacha tutorial as the current one.
        BootToMenu("TUT_INITIAL");
        Assert.Equal(new[] { "Splash", "MainLoad", "TransitionLoad", "Game" }, States());
        string screen = Driver.Screen();
        Assert.Contains("(MainMenuFrame)", screen);
        Assert.Contains("(CoinFrame)", screen);
        Assert.True(LoadingHidden());
        Assert.Equal("TUT_GACHA", GameDataManager.Instance.currentTutorialActive);
        Assert.Empty(Errors);
    }

    /// <summary>Plays from the main menu until the boat dies and the results show.</summary>
    static void PlayToResults()
    {
        // From the menu, waits up to 300 frames for a run, plays 30 frames, and then kills the
        // boat directly instead of steering it into danger.
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 300));
        Player.Frames(30);
        GameManager.Instance.boat.Die();
        // Waits up to 900 frames for the results frame, and reports the shown frames if it never
        // arrives. The 180 frames that follow come before callers click results buttons.
        Assert.True(RunUntil(() => RMFrameManager.Instance.CurrentFrame is PostGameFrame, 900), Shown());
        Player.Frames(180);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J2_RestartToMenu_FromPauseOrResults_ReloadsTheGameSceneAndKeepsTheServices(bool fromResults)
    {
        BootToMenu();
        // Captured before the reload, so Assert.Same later shows that the data manager survives
        // while GameManager is replaced.
        PlayerDataManager players = Players;
        if (fromResults)
        {
            PlayToResults();
        }
        else
        {
            // The pause path reaches DidPressExitToHome through the pause and main-menu buttons,
            // while the results path uses DidPressHome.
            Driver.Click("DidPressPlay");
            Assert.True(RunUntil(() => GameManager.Instance.InGame, 300));
            Driver.Click("DidPressPause");
            Driver.Click("DidPressMainMenu");
        }
        // Captured after the run started, so NotSame proves that the game scene was rebuilt, not
        // just returned to the menu.
        GameManager game = GameManager.Instance;

        RunThrough(() => Driver.Click(fromResults ? "DidPressHome" : "DidPressExitToHome"), 300, "Restart", "Game");

        Assert.Same(players, Players);
        Assert.NotSame(game, GameManager.Instance);
        Assert.False(GameManager.Instance.InGame);
        Assert.Equal("CoinFrame,MainMenuFrame", Shown());
        Assert.True(LoadingHidden());
        Assert.False(Common.Audio.AudioManager.Instance.systemListener.enabled);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J3_QuickReplay_FromResults_StartsARunWithoutTheMenu()
    {
        BootToMenu();
        PlayToResults();
        // Only Replay is entered; as noted below, a replay rests there once the run is on instead
        // of going on to Game.
        RunThrough(() => Driver.Click("DidPressRestart"), 300, "Replay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 300));
        Assert.DoesNotContain("MainMenuFrame", Shown());
        Assert.True(LoadingHidden());
        // Two runStarted events are expected, one from the first run and one from the replay, so
        // the replay really starts a run.
        Assert.Equal(2, DDNA.Instance.RecordedEvents.Count(e => e.Name == "runStarted"));
        Assert.Empty(Errors);
    }

    /// <summary>
    /// The gate: tutorials done, more than 50 runs counted (every 4th one after 50), the last reset over 7 days ago,
    /// nothing bought. The results count this run, so a save at 53 reaches 54 and shows the ad.
    /// </summary>
    [Theory]
    [InlineData(53, "DidPressHome", true, "Restart")]
    [InlineData(53, "DidPressRestart", true, "Replay")]
    [InlineData(54, "DidPressHome", false, "Restart")]
    [InlineData(54, "DidPressRestart", false, "Replay")]
    public void J43_Interstitial_OnHomeOrRestart_OnlyWhenTheGateAllows(int counter, string button, bool ad, string reload)
    {
        // The save marks all three tutorials as done and puts the last data reset 10 days back,
        // past the 7-day limit. It carries only the counter under test and no purchases.
        WriteSave("{\"PlayerInfo\":{\"TutorialKeys\":[\"TUT_INITIAL\",\"TUT_GACHA\",\"TUT_RIVR\"],\"LastDataResetDate\":\"" + System.DateTime.Now.AddDays(-10).ToString("o") + "\"},\"LocalSettings\":{\"interstitialAdCounter\":" + counter + "}}");
        Boot();
        PlayToResults();
        int showed = 0;
        // The handler is subscribed after the results show, so only an ad shown on leaving the
        // results is counted.
        Lanretor.Ads.DeltaDNAAdManager.Instance.ShowedInterstitialAd += () => showed++;
        int before = States().Count;

        Driver.Click(button);
        // When an ad shows, the click enters no state yet and the reload waits for the ad. Without
        // an ad, exactly one state, the reload, is entered at once.
        Assert.Equal(ad ? before : before + 1, States().Count);
        if (ad)
        {
            Assert.Equal(1, showed);
            Assert.Contains(DDNA.Instance.RecordedEvents, e => e.Name == "interstitialAdShown" && (string)e.Parameters["gameLocation"] == "Home");
            // Advancing by the ad's show frames ends the ad, after which the held-back reload
            // state is entered.
            RunThrough(() => Player.Frames(DeltaDNA.AdsStandIn.ShowFrames), 300, reload);
        }
        else
        {
            Assert.Equal(reload, States().Last());
        }
        // A replay rests in Replay once the run is on; a restart goes on to Game.
        Assert.True(RunUntil(() => reload == "Replay" ? SystemState() == reload && GameManager.Instance != null && GameManager.Instance.InGame : SystemState() == "Game", 600));
        // Checked again after the reload to show that no second ad appeared on the way to rest.
        Assert.Equal(ad ? 1 : 0, showed);
    }

    [Fact]
    public void J4_HardReset_YesUnlocksAfterFiveSeconds_WipesTheSave_AndRestartsWithTheFirstTutorial()
    {
        BootToMenu();
        // Gives the save coins, a Rivr post and its screenshot file, so the reset's wipe of
        // memory, disk and images can be observed.
        Players.AddCoins(250, -1f);
        RivrDataManager.Instance.AddRivrPost("default", "shot1");
        string shot = System.IO.Path.Combine(dataPath, "shot1.png");
        System.IO.File.WriteAllBytes(shot, new byte[1]);
        Driver.Click("DidPressSettings");
        Driver.Click("ResetData");
        // Right after opening, the confirm button cannot be clicked and the click throws. After 4
        // s the label counts down to Yes(1), and 1.1 s more, just past five seconds, unlocks it.
        Assert.Throws<System.InvalidOperationException>(() => Driver.Click("DidPressConfirm"));
        Player.Wait(4f);
        Assert.Contains("text disabledYesButtonLabel: Yes(1)", Driver.Screen());
        Player.Wait(1.1f);

        RunThrough(() => Driver.Click("DidPressConfirm"), 300, "HardReset", "Game");

        Assert.Equal("TutorialPlayFrame", Shown());
        Assert.True(GameDataManager.Instance.IsInitialTutorialActive);
        Assert.Equal(0d, Players.GetCoins());
        Assert.False(System.IO.File.Exists(shot));
        // The rewritten save0.json no longer lists the first tutorial, which is why the tutorial
        // frame shows again.
        Assert.DoesNotContain("\"TUT_INITIAL\"", System.IO.File.ReadAllText(System.IO.Path.Combine(dataPath, "save0.json")));
    }

    [Fact]
    public void J5_FacebookLoginThenLogout_EachReloadsTheGameData()
    {
        BootToMenu();
        // One pass logs in and the next logs out. Each pass must go through WaitForReload,
        // ReloadGameData and Game within 900 frames and end on the menu.
        foreach (bool login in new[] { true, false })
        {
            Driver.Click("DidPressSettings");
            RunThrough(() => Driver.Click("DidPressFacebook"), 900, "WaitForReload", "ReloadGameData", "Game");
            Assert.Equal(login, Lanretor.Social.FacebookManager.Instance.IsLoggedIn);
            Assert.Equal("CoinFrame,MainMenuFrame", Shown());
            Assert.True(LoadingHidden());
            string name = login ? "socialLoginConnected" : "socialLoginDisconnected";
            Assert.Contains(DDNA.Instance.RecordedEvents, e => e.Name == name);
            // The same event name must also reach the Facebook app-event log, not only DeltaDNA.
            Assert.Contains(Log, l => l.StartsWith("[FB] LogAppEvent " + name));
            // The login is kept across a relaunch until logout.
            Relaunch();
            Driver.Click("DidPressSettings");
            Assert.Contains("text facebookButtonText: " + (login ? "Log out" : "Log in"), Driver.Screen());
            Driver.Click("DidPressBack");
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J6_SaveMeetsADifferingCloudSave_UseCloudHardResetsOntoIt_KeepLocalStaysInGame(bool useCloud)
    {
        BootToMenu();
        // Saved, then relaunched on the same folder: the unchanged cloud save meets no conflict.
        Players.Save();
        Player.Frames(30);
        Relaunch();
        Players.Save();
        Assert.False(RunUntil(() => Object.FindObjectOfType<ConflictResolverFrame>() != null, 30));
        // The cloud entry is keyed by the sync manager's slot, so the conflicting copy below
        // overwrites exactly the entry that the next save compares with.
        string key = "SaveData" + PlayFabSyncManager.Instance.saveDataSlot;
        // A JSON round trip gives an independent copy. Its coins change to 12345 and its timestamp
        // moves five minutes ahead, so the cloud copy differs from local and is newer.
        PlayerData other = (PlayerData)DataManager.Instance.FromJson(DataManager.Instance.ToJson(Players.SaveData));
        other.PlayerInfo.Resources.Coins = 12345;
        other.DataTimestamp = System.DateTime.Now.AddMinutes(5);
        // Written straight to PlayFab user data with no callbacks; the five frames that follow
        // come before the save that meets it.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { key, DataManager.Instance.ToJson(other) } } }, null, null);
        Player.Frames(5);
        int before = States().Count;

        Driver.Click("DidPressSettings");
        Driver.Click("SaveData");
        Assert.True(RunUntil(() => Object.FindObjectOfType<ConflictResolverFrame>() != null, 30));
        if (useCloud)
        {
            // Taking the cloud copy goes through HardReset back to Game and the menu.
            RunThrough(() => Driver.Click("DidConfirm"), 300, "HardReset", "Game");
            Assert.Equal("CoinFrame,MainMenuFrame", Shown());
        }
        else
        {
            Driver.Click("DidCancel");
            Player.Frames(120);
            // Keeping the local save enters no state within 120 frames.
            Assert.Equal(before, States().Count);
        }
        // The coins are checked both in memory and in save0.json on disk: 12345 when the cloud
        // copy was taken, 0 when local was kept.
        Assert.Equal(useCloud ? 12345d : 0d, Players.GetCoins());
        Assert.Equal(useCloud ? 12345d : 0d, ((PlayerData)DataManager.Instance.FromJson(System.IO.File.ReadAllText(System.IO.Path.Combine(dataPath, "save0.json")))).PlayerInfo.Resources.Coins);
    }

    [Fact]
    public void ReloadGameData_WaitsForTheTimerOrOnReloadFinished_AndIgnoresEventsWithoutATransition()
    {
        BootToMenu();
        // Only 10 frames are allowed to enter WaitForReload. Six seconds later the machine is
        // still there, because nothing has ended the wait yet.
        RunThrough(() => Trigger(new ReloadGameData()), 10, "WaitForReload");
        Player.Wait(6f);
        Assert.Equal("WaitForReload", SystemState());
        // WaitForReload has no transition for a scene reload: it is dropped.
        RunThrough(() => Trigger(new ReloadGameScene { autoPlay = true }), 120, "ReloadGameData", "Game");

        // OnReloadFinished ends the wait at once; the timer, firing later, is ignored in Game.
        RunThrough(() => Trigger(new ReloadGameData()), 10, "WaitForReload");
        // OnReloadFinished moves on within 60 frames without waiting for the timer.
        RunThrough(() => Trigger(new OnReloadFinished()), 60, "ReloadGameData", "Game");
        Player.Wait(8f);
        Assert.Equal("Game", SystemState());
        // Each reload cycle appears exactly once, so neither the dropped scene reload nor the late
        // timer added a state.
        Assert.Equal("Splash,MainLoad,TransitionLoad,Game,WaitForReload,ReloadGameData,Game,WaitForReload,ReloadGameData,Game", string.Join(",", States()));
    }

    [Fact]
    public void J44_Analytics_BootAndRunStart_RecordTheSameEventsThroughDeltaDNAAndFacebook()
    {
        Boot();
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => GameManager.Instance.InGame, 300));
        foreach (string name in new[] { "tutorialStarted", "runStarted" })
        {
            // Assert.Single requires exactly one recording of each event, which rules out double
            // counting across the two analytics paths.
            DeltaDNA.GameEvent recorded = Assert.Single(DDNA.Instance.RecordedEvents, e => e.Name == name);
            // The Facebook log line embeds the DeltaDNA parameters serialized with Json.NET, so an
            // exact match means that both sinks got the same payload.
            Assert.Single(Log, l => l == "[FB] LogAppEvent " + name + " " + Newtonsoft.Json.JsonConvert.SerializeObject(recorded.Parameters));
        }
        DeltaDNA.GameEvent run = DDNA.Instance.RecordedEvents.First(e => e.Name == "runStarted");
        Assert.Equal(true, run.Parameters["isTutorial"]);
        Assert.Equal("default", run.Parameters["skinID"]);
        // The first slice and area last the seconds of the run so far, not of the session.
        Assert.True(RunUntil(() => DDNA.Instance.RecordedEvents.Any(e => e.Name == "areaCompleted"), 900));
        // sessionTime is in milliseconds at run start. For example, 4000 ms with realtime now at
        // 10 s gives runSeconds = 6. The slice and area durations must then lie between 5 and 6,
        // which ties them to the run and not to the session.
        float runSeconds = Time.realtimeSinceStartup - System.Convert.ToInt32(run.Parameters["sessionTime"]) / 1000f;
        foreach (string name in new[] { "sliceCompleted", "areaCompleted" })
        {
            Assert.InRange(System.Convert.ToInt32(DDNA.Instance.RecordedEvents.First(e => e.Name == name).Parameters["duration"]), runSeconds - 1, runSeconds);
        }
    }
}
