/*
 * Drives whole runs of the Game scene through the shared GameTest harness. Each test boots to the
 * menu or onto a written save, presses Play and waits for the game state machine to reach InGame.
 * It then feeds taps, drags and button clicks, and checks the boat, score, pooled objects, raised
 * events and saved data. State reads the state machine's current state name by reflection, and
 * most waits are RunUntil calls on that name or on boat flags. The helpers set a fixed input
 * scale, steer the boat into the bank to end a run, spawn pickups just ahead of the boat and
 * collect raised events into lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Fsm;
using Lanretor.Events;
using Lanretor.Input;
using Lanretor.Recycler;
using Newtonsoft.Json.Linq;
using Rowan.MapGeneration;
using Rowan.Powerups;
using Scenes;
using UnityEngine;
using UniversalEvents;
using Xunit;

/// <summary>The run (J7 to J19): the Game scene booted for real, driven by touches and button presses.</summary>
public class RunTests : GameTest
{
    /// <summary>
    /// JSON members for PlayerInfo that list three tutorial keys. Tests splice this inside the
    /// PlayerInfo object of a save string, so the written save carries those keys alongside any
    /// other fields the test adds.
    /// </summary>
    const string Done = "\"TutorialKeys\":[\"TUT_INITIAL\",\"TUT_GACHA\",\"TUT_RIVR\"]";

    static GameManager Game => GameManager.Instance;
    static DragBoat Boat => GameManager.Instance.boat;
    /// <summary>
    /// Casts the current GameManager to ChaserGameManager. The cast throws if the scene's manager
    /// is any other type, so the chase tests depend on the Game scene using that type.
    /// </summary>
    static ChaserGameManager Chase => (ChaserGameManager)GameManager.Instance;

    static string State()
    {
        // Reads the private GameFsm field by reflection. Tests compare the returned name against
        // Idle, InGame, Death, Paused, Countdown, Screenshot and PostGame.
        Fsm fsm = (Fsm)typeof(GameManager).GetField("GameFsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
        return fsm.GetCurrentState().GetName();
    }

    /// <summary>Boots to the main menu (or on the given save), presses Play and runs until InGame.</summary>
    void StartRun(string save = null)
    {
        // With no save the usual menu boot is used. Otherwise the save is written before Boot, so
        // the boot starts on it.
        if (save == null)
        {
            BootToMenu();
        }
        else
        {
            WriteSave(save);
            Boot();
        }
        Driver.Click("DidPressPlay");
        // The current state name is the failure message, so a timeout reports where the boot
        // stopped.
        Assert.True(RunUntil(() => State() == "InGame", 300), State());
    }

    /// <summary>A screen of 100 px per centimetre (the stand-in's Screen.dpi gives 128).</summary>
    static void HundredPixelsPerCentimetre()
    {
        // Both axes are set to 100, so a drag's pixel length divided by 100 gives centimetres. A
        // 100-pixel drag is then exactly 1 cm, and the steering tests size their expected turn on
        // that.
        foreach (string field in new[] { "_pixelsPerCentimeterX", "_pixelsPerCentimeterY" })
        {
            typeof(InputManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(InputManager.Instance, 100f);
        }
    }

    /// <summary>Turns the boat 90 degrees towards the left bank and runs until it dies.</summary>
    static void SteerIntoBank()
    {
        HundredPixelsPerCentimetre();
        // A 100-pixel drag to the right in five steps is 1 cm at this scale. It turns the boat to
        // a yaw of 270 degrees (-90), which J8 checks.
        Driver.Drag(new Vector2(500, 900), new Vector2(600, 900), 5);
        // Up to 240 frames for the turned boat to reach the bank and die. The helper asserts
        // instead of returning a result.
        Assert.True(RunUntil(() => !Boat.isAlive, 240));
    }

    static void PutAhead(string key)
    {
        // Places the pooled object half a unit up and two units ahead of the boat in z. The moving
        // boat runs into it within a few frames, and the tests wait 10.
        ObjectRecycler.Instance.Spawn(key).transform.position = Boat.transform.position + new Vector3(0, 0.5f, 2f);
    }

    static List<T> Listen<T>() where T : GameEvent
    {
        List<T> list = new List<T>();
        // The listener is never removed, so every T raised later in the test is appended to the
        // returned list. Tests create the list before the action whose events they count.
        EventManager.Instance.AddListener<T>(e => list.Add(e));
        return list;
    }

    /// <summary>
    /// The save data held by the player data manager, read after runs to check what was stored.
    /// </summary>
    static PlayerData Save => PlayerDataManager.Instance.SaveData;

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J7_StartRun_PlayOnTheMenuOrTutorialFrame_PlaysTheIntroThenGoesInGame(bool tutorialDone)
    {
        // tutorialDone picks the boot: BootToMenu when the tutorial is finished, plain Boot
        // otherwise. Play is then pressed on whichever frame that boot shows.
        if (tutorialDone)
        {
            BootToMenu();
        }
        else
        {
            Boot();
        }
        // Listening starts before Play so the start event cannot be missed.
        List<GameDidStartEvent> started = Listen<GameDidStartEvent>();
        Driver.Click("DidPressPlay");
        // Thirty frames after Play the state is still Idle and no start event has fired, because
        // the intro plays first.
        Player.Frames(30);
        Assert.Equal("Idle", State());
        Assert.Empty(started);

        // Within 200 more frames the run reaches InGame, with exactly one GameDidStartEvent and a
        // time scale of 1.
        Assert.True(RunUntil(() => State() == "InGame", 200));
        Assert.Single(started);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("(GameFrame)", Driver.Screen());
        Player.Frames(60);
        // Sixty in-game frames must carry the boat past z 2.5, so it moves forward without any
        // input.
        Assert.True(Boat.transform.position.z > 2.5f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J8_Steer_100PixelRightDragAt100PixelsPerCm_TurnsTheBoatByMinus90()
    {
        StartRun();
        HundredPixelsPerCentimetre();
        Driver.Drag(new Vector2(500, 900), new Vector2(600, 900), 5);
        Player.Frames(20);
        // Unity reports eulerAngles between 0 and 360, so a turn of -90 reads as 270. Precision 0
        // compares after rounding to whole degrees.
        Assert.Equal(270f, Boat.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void J8_TurningIntoTheBank_KillsTheBoat_RecordsRiverEdge_AndEndsTheRun()
    {
        StartRun();
        SteerIntoBank();
        // The failure reason and the Death state are checked right after the helper's death wait.
        // The run then has 600 frames to reach PostGame and show its frame.
        Assert.Equal(FailureReason.RiverEdge, GameDataManager.Instance.currentRunData.currentFailureReason);
        Assert.Equal("Death", State());
        Assert.True(RunUntil(() => State() == "PostGame", 600));
        Assert.Contains("(PostGameFrame)", Driver.Screen());
    }

    [Theory]
    [InlineData(ActionControlScheme.Tap)]
    [InlineData(ActionControlScheme.SwipeUp)]
    [InlineData(ActionControlScheme.Button)]
    public void J9_Action_ByControlScheme_JumpsThenStuntsInTheAir(ActionControlScheme scheme)
    {
        BootToMenu();
        // The scheme is stored before Play, so the run starts with it.
        PlayerDataManager.Instance.SetActionControlScheme(scheme);
        Driver.Click("DidPressPlay");
        Assert.True(RunUntil(() => State() == "InGame", 300));
        // Performs one action in the given scheme: a tap, a 300-pixel upward swipe in four steps,
        // or a click on the action button.
        void Act()
        {
            if (scheme == ActionControlScheme.Tap)
            {
                Driver.Tap(new Vector2(500, 900));
            }
            else if (scheme == ActionControlScheme.SwipeUp)
            {
                Driver.Drag(new Vector2(500, 600), new Vector2(500, 900), 4);
            }
            else
            {
                Driver.Click("actionButton");
            }
        }

        // The first action leaves the ground with no stunt points. A second action while airborne
        // is a stunt worth 50, counted once, and the boat then lands within 60 frames.
        Act();
        Assert.False(Boat.isGrounded);
        Assert.Equal(0, Game.CurrentStuntScore.Value);
        Act();
        Assert.Equal(50, Game.CurrentStuntScore.Value);
        Assert.Equal(1, GameDataManager.Instance.currentRunData.stuntsPerformed);
        Assert.True(RunUntil(() => Boat.isGrounded, 60));
    }

    [Fact]
    public void J10_Score_IsFloorOfDistancePlusStuntScoreTimesScale_AndBeatingTheBestShowsNewBest()
    {
        // A save with the tutorial keys and a best distance of only 20.
        StartRun("{\"PlayerInfo\":{" + Done + "},\"PlayerStats\":{\"BestDistance\":20}}");
        Assert.False(Game.DisplayNewBest.Value);
        Assert.DoesNotContain("text newBestText", Driver.Screen());
        // Two taps: a jump, then a 50-point stunt in the air.
        Driver.Tap(new Vector2(500, 900));
        Driver.Tap(new Vector2(500, 900));
        Player.Frames(60);
        // Distance is the boat's z minus 2, compared to 3 decimals.
        Assert.Equal(Boat.transform.position.z - 2f, Game.CurrentDistance, 3);
        // Score is floor((distance + stunt points) * ScoreScale). For example, distance 18.4 with
        // scale 1 gives floor(68.4) = 68.
        Assert.Equal(Mathf.FloorToInt((Game.CurrentDistance + 50) * Boat.ScoreScale), Game.CurrentScore);
        // Once the run has passed the saved best, both the new-best flag and its text show.
        Assert.True(Game.DisplayNewBest.Value);
        Assert.Contains("text newBestText", Driver.Screen());
    }

    [Fact]
    public void J11_RiverTrack_SpawnsAheadInAreaOrder_CountsSlicesAndAreas_RecyclesBehind()
    {
        StartRun();
        List<string> seen = new List<string>();
        // Each frame records every live slice once as "z areaID sliceID". Recording stops when the
        // boat passes z 70, or after 1200 frames.
        bool done = RunUntil(() =>
        {
            foreach (MapSlice s in Object.FindObjectsOfType<MapSlice>().OrderBy(s => s.transform.position.z))
            {
                string id = s.transform.position.z + " " + s.areaID + " " + s.sliceID;
                if (!seen.Contains(id))
                {
                    seen.Add(id);
                }
            }
            return Boat.transform.position.z > 70;
        }, 1200);
        Assert.True(done);
        // Slices sit 20 apart in z. The first four entries are compared whole. The fifth has its
        // last word, the slice ID, cut off, so only its z and area are fixed.
        string[] expected = { "0 Transition transition", "20 RiverStart straight", "40 RiverStart area_end", "60 Transition transition", "80 RiverRocks" };
        Assert.Equal(expected, seen.OrderBy(s => float.Parse(s.Split(' ')[0])).Take(5).Select((s, i) => i < 4 ? s : s.Substring(0, s.LastIndexOf(' '))));
        MapSlice[] live = Object.FindObjectsOfType<MapSlice>().OrderBy(s => s.transform.position.z).ToArray();
        // With the boat past 70, the slices at 0 and 20 must already have been recycled.
        Assert.True(live[0].transform.position.z >= 40, "slices behind the boat are recycled");
        // A slice covers z to z + 20, and the furthest one must reach at least 60 units beyond the
        // boat.
        Assert.True(live.Last().transform.position.z + 20 >= Boat.transform.position.z + 60, "slices spawn ahead");
        // Past z 70 the boat has cleared the slices at 0, 20 and 40, which makes 3. It has also
        // cleared the Transition and RiverStart areas, which makes 2, and it is now in the
        // Transition slice at 60.
        Assert.Equal(3, GameDataManager.Instance.currentRunData.slicesCompleted);
        Assert.Equal(2, GameDataManager.Instance.currentRunData.areasCompleted);
        Assert.Equal("Transition", GameDataManager.Instance.currentAreaID);
    }

    [Fact]
    public void J12_CollectCoin_AddsItsValue_CountsIt_AndReturnsTheCoinToThePool()
    {
        StartRun();
        // Waits for the first coin the track places. Exactly one coin and one pickup are then
        // counted.
        Assert.True(RunUntil(() => Game.CurrentCoins > 0, 600));
        Assert.Equal(1, Game.CurrentCoins);
        Assert.Equal(1, GameDataManager.Instance.currentRunData.coinsPickedUp);
        Transform pool = ObjectRecycler.Instance.transform;
        // Casting the recycler's transform enumerates its direct children. The collected coin is
        // back among them, inactive.
        Assert.Contains(pool.Cast<Transform>(), t => t.name == "collectible_coin" && !t.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("speedboost_powerup")]
    [InlineData("coinmagnet_powerup")]
    [InlineData("slomo_powerup")]
    [InlineData("coinexplosion_powerup")]
    public void J13_Powerup_AppliesItsEffect_AndEndsAfterItsDuration(string key)
    {
        StartRun();
        // The pickup is placed ahead of the boat, and 10 frames let the boat run into it.
        PutAhead(key);
        Player.Frames(10);
        CoinCollector collector = Boat.GetComponentInChildren<CoinCollector>();
        // Each key has its own mark. Speed boost adds 200 to AdditionalSpeed, the magnet scales
        // the collector to 3, slow motion sets the time scale to 0.7, and the coin explosion gives
        // 15 coins.
        switch (key)
        {
            case "speedboost_powerup": Assert.Equal(200f, Boat.AdditionalSpeed); break;
            case "coinmagnet_powerup": Assert.Equal(3f, collector.transform.localScale.x); break;
            case "slomo_powerup": Assert.Equal(0.7f, Time.timeScale); break;
            default: Assert.Equal(15, Game.CurrentCoins); break;
        }
        Assert.Equal(1, GameDataManager.Instance.currentRunData.powerUpsUsed);
        // The 5.5 seconds are expected to outlast each effect. After them no PowerupEffect
        // component remains, and every changed value is back to its default.
        Player.Wait(5.5f);
        Assert.Empty(Boat.GetComponents<PowerupEffect>());
        Assert.Equal(0f, Boat.AdditionalSpeed);
        Assert.Equal(1f, collector.transform.localScale.x);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J13_StuntPowerup_StartsRunsAndStopsLikeAPickedUpOne_AndDragsStillSteer()
    {
        StartRun();
        // Eight jump-and-stunt pairs, each waiting for the landing, earn a speed boost without any
        // pickup.
        for (int i = 0; i < 8; i++)
        {
            Driver.Tap(new Vector2(500, 900));
            Driver.Tap(new Vector2(500, 900));
            Assert.True(RunUntil(() => Boat.isGrounded, 120));
        }
        // This boost carries an icon like a picked-up one, but it adds 100 where the pickup adds
        // 200.
        SpeedBoostEffect boost = Boat.GetComponent<SpeedBoostEffect>();
        Assert.NotNull(boost.icon);
        Assert.Equal(100f, Boat.AdditionalSpeed);
        Player.Wait(5.5f);
        Assert.Empty(Boat.GetComponents<PowerupEffect>());
        Assert.Equal(0f, Boat.AdditionalSpeed);
        // After the boost ends, a 1 cm drag still turns the boat to 270, so removing the effect
        // leaves steering working.
        HundredPixelsPerCentimetre();
        Driver.Drag(new Vector2(500, 900), new Vector2(600, 900), 5);
        Player.Frames(20);
        Assert.Equal(270f, Boat.transform.eulerAngles.y, 0);
        Assert.Empty(Errors);
    }

    [Fact]
    public void J13_PowerupEndsAtDeath()
    {
        StartRun();
        PutAhead("speedboost_powerup");
        Player.Frames(10);
        Assert.Equal(200f, Boat.AdditionalSpeed);
        SteerIntoBank();
        // One frame after death is enough for the boost to be gone and AdditionalSpeed to be back
        // at 0.
        Player.Step();
        Assert.Equal(0f, Boat.AdditionalSpeed);
        Assert.Empty(Boat.GetComponents<PowerupEffect>());
    }

    [Fact]
    public void J14_SharkChase_SlowBoatIsWarned_ThenApproached_ThenBitten()
    {
        StartRun();
        List<ChaseEvent> events = Listen<ChaseEvent>();
        // A drag of 5 slows the boat enough for the chase to begin.
        Boat.drag = 5f;
        // The Start event fires while the chaser is still Hidden. It moves to Approaching later
        // and follows the boat.
        Assert.True(RunUntil(() => events.Any(e => e.chaseState == ChaseEvent.ChaseState.Start), 600));
        Assert.Equal(ChaseState.Hidden, Chase.chaseState);
        Assert.True(RunUntil(() => Chase.chaseState == ChaseState.Approaching, 300));
        Assert.True(Chase.chaser.follow);
        // Its segments splash as they leave the water and re-enter it.
        Assert.True(RunUntil(() => Log.Count(l => l.StartsWith("[Particles] ForestWaterSplashEffect plays")) >= 2, 120));
        // The slowed boat is then caught, and the run records a Chaser failure.
        Assert.True(RunUntil(() => !Boat.isAlive, 400));
        Assert.Equal(FailureReason.Chaser, GameDataManager.Instance.currentRunData.currentFailureReason);
        Assert.Equal("Death", State());
    }

    [Fact]
    public void J14_SharkChase_FastBoatLeavesTheSharkBehind()
    {
        StartRun();
        List<ChaseEvent> events = Listen<ChaseEvent>();
        Boat.drag = 5f;
        Assert.True(RunUntil(() => Chase.chaseState == ChaseState.Approaching, 900));
        // Once the shark approaches, low drag and a speed of 7 (for both speed and averageSpeed)
        // let the boat pull away.
        Boat.drag = 0.5f;
        Boat.speed = Boat.averageSpeed = 7f;
        // Events raised up to here are counted, so only later ones are searched for the End event.
        int approached = events.Count;
        Assert.True(RunUntil(() => Chase.chaseState == ChaseState.Hidden, 600));
        Assert.True(Boat.isAlive);
        // Back in Hidden, the boat is alive, the shark model is switched off and an End event has
        // followed.
        Assert.False(Chase.chaser.model.activeSelf);
        Assert.Contains(events.Skip(approached), e => e.chaseState == ChaseEvent.ChaseState.End);
    }

    [Fact]
    public void J15_Pause_StopsTime_SettingsAreSaved_ResumeCountsDown_MainMenuEndsTheRun()
    {
        StartRun();
        Driver.Click("DidPressPause");
        Assert.Equal("Paused", State());
        // Pause sets the time scale to 0, so the boat's z stays exactly the same over 30 frames.
        Assert.Equal(0f, Time.timeScale);
        float z = Boat.transform.position.z;
        Player.Frames(30);
        Assert.Equal(z, Boat.transform.position.z);
        // The control-scheme button in the pause menu changes the saved scheme, which is now
        // SwipeUp.
        Driver.Click("DidPressChangeControlScheme");
        Assert.Equal(ActionControlScheme.SwipeUp, PlayerDataManager.Instance.GetActionControlScheme());

        // Resume goes through Countdown. The countdown is still running at 2.5 s and done by 3.1
        // s, then the state is InGame with a time scale of 1.
        Driver.Click("DidPressResume");
        Assert.Equal("Countdown", State());
        Player.Wait(2.5f);
        Assert.Equal("Countdown", State());
        Player.Wait(0.6f);
        Assert.Equal("InGame", State());
        Assert.Equal(1f, Time.timeScale);
        // With the swipe scheme chosen, the action button stays hidden.
        Assert.True(Game.InGameUI.actionButton.gameObject.activeSelf == false);

        Driver.Click("DidPressPause");
        // Exit to home is only reachable after Main Menu, so clicking it first makes the driver
        // throw InvalidOperationException.
        Assert.Throws<System.InvalidOperationException>(() => Driver.Click("DidPressExitToHome"));
        Driver.Click("DidPressMainMenu");
        Driver.Click("DidPressExitToHome");
        // Leaving rebuilds the menu. The wait needs the menu frame, a GameManager instance again
        // and its state back at Idle.
        Assert.True(RunUntil(() => Driver.Screen().Contains("(MainMenuFrame)") && GameManager.Instance != null && State() == "Idle", 900));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J16_GoodRunDies_ContinueRespawnsAtTheDeathDistance_NextDeathPlaysTheRewardedAd()
    {
        StartRun();
        Player.Frames(60);
        // Two completed areas are set before death, and with them the death brings up the watch-ad
        // continue frame checked below.
        GameDataManager.Instance.currentRunData.areasCompleted = 2;
        SteerIntoBank();
        // The distance at death. After the ad and 30 in-game frames, the run must have resumed
        // between 0.01 and 10 units beyond it.
        float deathDistance = Game.CurrentDistance;
        Assert.True(RunUntil(() => Driver.Screen().Contains("(WatchAdContinueFrame)"), 600));
        Driver.Click("DidPressWatchAd");
        Assert.True(RunUntil(() => State() == "InGame", 300));
        Player.Frames(30);
        Assert.InRange(Game.CurrentDistance, deathDistance + 0.01f, deathDistance + 10);

        // The second death goes to PostGame and raises the rewarded-ad count by one.
        int ads = Save.PlayerInfo.RewardedAdsViewed;
        SteerIntoBank();
        Assert.True(RunUntil(() => State() == "PostGame", 900));
        Assert.Equal(ads + 1, Save.PlayerInfo.RewardedAdsViewed);
    }

    [Fact]
    public void J17_Results_SaveDoubledCoinsPigCoinsAndBests_AndSubmitTheLeaderboardScore()
    {
        // The run starts with 100 coins and the coin multiplier flag on.
        StartRun("{\"PlayerInfo\":{" + Done + ",\"Resources\":{\"Coins\":100,\"CoinMult\":true}}}");
        Assert.True(RunUntil(() => Game.CurrentCoins >= 2, 900));
        SteerIntoBank();
        Assert.True(RunUntil(() => State() == "PostGame", 600));
        int coins = Game.CurrentCoins, best = Game.CurrentBestScore;
        // Saved coins are the starting 100 plus twice the run's coins, so a 3-coin run saves 106.
        Assert.Equal(100 + 2 * coins, Save.PlayerInfo.Resources.Coins);
        Assert.Equal(best, Save.PlayerStats.BestDistance);
        // Pig coins are the best score divided by 100 with integer division, so a best of 250
        // gives 2.
        Assert.Equal(best / 100, PlayerDataManager.Instance.GetPigCoins());
        // The coin HUD under the results counts from the coins before the run; it doubles the run's coins itself.
        Player.Step();
        Assert.Contains("text coinText: 100" + System.Environment.NewLine + "  text coinsToAddText: " + coins + System.Environment.NewLine, Driver.Screen());
        Player.Wait(2f);
        // Two seconds in, the HUD has counted part way: above 100 and below the final 100 + 2 ×
        // coins.
        int counted = int.Parse(Object.FindObjectOfType<CoinFrame>().coinText.text);
        Assert.InRange(counted, 101, 99 + 2 * coins);
        Player.Wait(1f);
        Assert.Contains("text coinText: " + (100 + 2 * coins) + System.Environment.NewLine, Driver.Screen());
        // The score is read from the JSON file the server keeps under dataPath. Recursive descent
        // finds the statistic's values anywhere in it, and one of them must equal the best.
        JObject server = JObject.Parse(File.ReadAllText(Path.Combine(dataPath, "PlayFabServer.json")));
        Assert.Contains(server.SelectTokens("$..['Bad Bad River']"), t => (int)t == best);
        string screen = Driver.Screen();
        Assert.Contains("(PostGameFrame)", screen);
        Assert.Contains("button DidPressRestart", screen);
        Assert.Contains("button DidPressHome", screen);
    }

    [Fact]
    public void J18_ScreenshotPickup_SlowsToAStop_PhotoIsSavedAndPosted_ThenCountsDownToPlay()
    {
        StartRun();
        PutAhead("screenshot_item");
        // Hitting the item enters the Screenshot state within 30 frames, and time then slows to a
        // full stop.
        Assert.True(RunUntil(() => State() == "Screenshot", 30));
        Assert.True(RunUntil(() => Time.timeScale == 0f, 60));
        Assert.Contains("(ScreenshotFrame)", Driver.Screen());
        // The shutter button is found before the click so that its interactable flag can be
        // checked after it.
        UnityEngine.UI.Button shutter = Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "DidPressTakePhoto");
        Driver.Click("DidPressTakePhoto");
        Assert.False(shutter.interactable);
        Assert.True(RunUntil(() => State() == "Countdown", 30));
        // The photo is one PNG in dataPath named after the boat key. The snapshot count becomes 1
        // and RivrDic is no longer empty.
        Assert.Single(Directory.GetFiles(dataPath, Boat.boatKey + "_*.png"));
        Assert.Equal(1, GameDataManager.Instance.currentRunData.snapshotsTaken);
        Assert.True(RunUntil(() => State() == "InGame", 240));
        Player.Frames(10);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEmpty(Save.RivrDic);

        // The results' share image is cut between the score card's corners (800 x 600 pixels).
        SteerIntoBank();
        Assert.True(RunUntil(() => State() == "PostGame", 600));
        Player.Frames(30);
        string screen = Driver.Screen();
        // These results offer neither Back nor EndTrial.
        Assert.DoesNotContain("button DidPressBack", screen);
        Assert.DoesNotContain("button DidPressEndTrial", screen);
        Driver.Click("DidPressShare");
        Player.Wait(1f);
        // LoadImage resizes the texture to the PNG, so the width and height read afterwards are
        // those of the saved image.
        Texture2D shared = new Texture2D(2, 2);
        shared.LoadImage(File.ReadAllBytes(Assert.Single(Directory.GetFiles(dataPath, "postgame_score_*.png"))));
        Assert.Equal(new Vector2(800, 600), new Vector2(shared.width, shared.height));
        Assert.Contains(Log, l => l.StartsWith("[NativeShare]"));
    }

    [Fact]
    public void J19_CameraWakeAndSplashesFollowTheBoat_ABumpShakesTheCamera()
    {
        StartRun();
        // A camera with no target starts without an error.
        new GameObject("Loose").AddComponent<SmoothCamera2D>();
        // After 120 frames the camera trails 6 to 8 units behind the boat in z and matches its x
        // to 1 decimal. The wake's first point lies within 1 unit behind the boat.
        Player.Frames(120);
        Assert.Empty(Errors);
        Transform camera = Camera.main.transform;
        Vector3 boat = Boat.transform.position;
        Assert.InRange(camera.position.z, boat.z - 8, boat.z - 6);
        Assert.Equal(boat.x, camera.position.x, 1);
        WakeMaker wake = Boat.GetComponentInChildren<WakeMaker>();
        Assert.InRange(wake.points[0].point.z, boat.z - 1, boat.z);

        SmoothCamera2D smoother = camera.GetComponent<SmoothCamera2D>();
        List<BumpEvent> bumps = Listen<BumpEvent>();
        // A tap makes the boat jump. On landing, the camera's shake offset is non-zero and both
        // splash effects are in use, the giant one within 1 unit of the boat.
        Driver.Tap(new Vector2(500, 900));
        Assert.True(RunUntil(() => Boat.isGrounded, 60));
        Player.Frames(2);
        Assert.NotEqual(Vector3.zero, smoother.offset);
        Assert.Contains(Object.FindObjectsOfType<Recyclable>(), r => r.name == "particle_water_giant_splash" && Mathf.Abs(r.transform.position.z - Boat.transform.position.z) < 1);
        Assert.Contains(Object.FindObjectsOfType<Recyclable>(), r => r.name == "particle_water_exit_splash");

        // Both paddles splash on the water surface as the rower rows.
        Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name == "PaddleSplashSmallEffect" && p.isPlaying && Mathf.Approximately(p.transform.position.y, 0.1f)));

        // The banks carry trees on painted spots; they go back to the pool when their slice is recycled.
        MapSlice slice = Object.FindObjectsOfType<MapSlice>().OrderBy(s => s.transform.position.z).First();
        // The lowest-z slice is the first to be recycled. It has six painted spots, each with a
        // material and a pooled tree parented under it.
        WeightedMaterialPlacer[] spots = slice.GetComponentsInChildren<WeightedMaterialPlacer>();
        Assert.Equal(6, spots.Length);
        Assert.All(spots, s => Assert.NotNull(s.meshRenderer.sharedMaterial));
        GameObject tree = spots[0].GetComponent<RecyclablePlacer>().instance;
        Assert.Same(spots[0].transform, tree.transform.parent);
        // Unity's == treats a destroyed object as null. Once the slice is gone, the tree is
        // inactive and back under the recycler.
        Assert.True(RunUntil(() => slice == null, 900));
        Assert.False(tree.activeSelf);
        Assert.Same(ObjectRecycler.Instance.transform, tree.transform.parent);

        // At death the first limb in the water makes one impact splash with its sound; bubbles and ripples
        // follow the body on the surface and stop when it comes back up.
        Common.Audio.AudioList sounds = ScriptableObject.CreateInstance<Common.Audio.AudioList>();
        // A one-entry sound list holding a WaterSplash clip is loaded into the audio manager, so
        // the clip the death plays can be checked by reference.
        sounds.List = new List<Common.Audio.AudioData> { new Common.Audio.AudioData { id = Common.Audio.AudioId.WaterSplash, clip = new AudioClip() } };
        Common.Audio.AudioManager.Instance.audioList = sounds;
        Common.Audio.AudioManager.Instance.LoadLocalPromise();
        SteerIntoBank();
        // The bump list was started before the jump, so the landing gives Minor and the bank gives
        // Major.
        Assert.Equal(new[] { BumpType.Minor, BumpType.Major }, bumps.Select(b => b.type));
        // Returns the first playing particle system with that name, or null.
        ParticleSystem Playing(string name) => Object.FindObjectsOfType<ParticleSystem>().FirstOrDefault(p => p.name == name && p.isPlaying);
        Assert.True(RunUntil(() => Playing("ForestWaterBubblesEffect") != null, 120));
        ParticleSystem bubbles = Playing("ForestWaterBubblesEffect"), ripples = Playing("ForestWaterRipplesEffect");
        Player.Frames(20);
        Vector3 torso = Boat.rower.Find("Torso").position;
        // The bubbles sit at the torso's x and z, at height 0.1, and the ripples share their
        // position.
        Assert.True(Vector3.Distance(new Vector3(torso.x, 0.1f, torso.z), bubbles.transform.position) < 0.01f);
        Assert.Equal(bubbles.transform.position, ripples.transform.position);
        Assert.Same(sounds.List[0].clip, Common.Audio.AudioManager.Instance.sfxSource.lastOneShot);
        Assert.True(RunUntil(() => !bubbles.gameObject.activeSelf && !ripples.gameObject.activeSelf, 240));
        Assert.False(bubbles.isPlaying || ripples.isPlaying);
        // There is only one splash log line in the whole test: the jump and the death together
        // play ForestWaterSplashEffect once.
        Assert.Single(Log, l => l.StartsWith("[Particles] ForestWaterSplashEffect plays"));
        Assert.Empty(Errors);
    }
}
