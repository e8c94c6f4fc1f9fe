using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Common.Fsm;
using Lanretor.UI;
using Scenes;
using UnityEngine;

/// <summary>
/// Each test starts from a reset engine with the real scene builders registered, a fresh data folder and
/// a seeded Random; tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Every message logged during the test; Errors holds the errors and exceptions among them.</summary>
    protected readonly List<string> Log = new List<string>();
    protected readonly List<string> Errors = new List<string>();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Player.Reset();
        UnityEngine.Random.InitState(1);
        SceneBuilders.Register();
        Application.logMessageReceived += Record;
    }

    void Record(string message, string stackTrace, LogType type)
    {
        Log.Add(message);
        if (type == LogType.Error || type == LogType.Exception)
        {
            Errors.Add(message);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        Player.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    /// <summary>The SystemRoot state machine's current state name, or null before it starts.</summary>
    protected static string SystemState()
    {
        SystemRoot root = UnityEngine.Object.FindObjectOfType<SystemRoot>();
        Fsm fsm = root == null ? null : (Fsm)typeof(SystemRoot).GetField("SystemFsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(root);
        return fsm?.GetCurrentState()?.GetName();
    }

    /// <summary>Runs frames until the condition holds (checked each frame); false if it never does.</summary>
    protected static bool RunUntil(Func<bool> done, int maxFrames = 1500)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done())
            {
                return true;
            }
            Player.Step();
        }
        return done();
    }

    /// <summary>Boots the first scene and runs until SystemRoot is in Game and a frame is shown.</summary>
    protected void Boot()
    {
        Player.Boot(SceneBuilders.FirstScene);
        if (!RunUntil(() => SystemState() == "Game" && UnityEngine.Object.FindObjectOfType<Frame>() != null))
        {
            throw new InvalidOperationException("boot did not reach Game with a frame shown: " + SystemState() + Environment.NewLine + Driver.Screen());
        }
        Player.Frames(30);
    }

    /// <summary>Quits (the whole engine reset) and boots again on the same data folder, as a relaunch.</summary>
    protected void Relaunch()
    {
        Player.Reset();
        Boot();
    }

    /// <summary>Writes save slot 0 (JSON of PlayerData fields; the rest keep a new player's defaults) before a boot.</summary>
    protected void WriteSave(string json)
    {
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(Path.Combine(dataPath, "save0.json"), json);
    }

    /// <summary>
    /// Boots on a save whose tutorials (by default all three) are done, so the main menu and coin frames
    /// show. With only "TUT_INITIAL" the gacha tutorial starts on the menu.
    /// </summary>
    protected void BootToMenu(params string[] tutorialsDone)
    {
        if (tutorialsDone.Length == 0)
        {
            tutorialsDone = new[] { "TUT_INITIAL", "TUT_GACHA", "TUT_RIVR" };
        }
        WriteSave("{\"PlayerInfo\":{\"TutorialKeys\":[\"" + string.Join("\",\"", tutorialsDone) + "\"]}}");
        Boot();
    }
}
