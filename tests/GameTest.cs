using System;
using System.IO;
using Scenes;
using UnityEngine;

/// <summary>
/// Each test starts from a reset engine with the real scene builders registered, a fresh data folder and
/// a seeded Random; tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Player.Reset();
        UnityEngine.Random.InitState(1);
        SceneBuilders.Register();
    }

    public void Dispose()
    {
        Player.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }
}
