using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The start: registers a builder for the first scene and for every scene the code loads by name.
    /// Each builder creates what the Unity scene would hold; objects of the first and the service scenes
    /// are kept across the Single loads of "Game" and "SceneReseter".
    /// </summary>
    public static class SceneBuilders
    {
        public const string FirstScene = "Main";

        public static void Register()
        {
            Player.RegisterScene(FirstScene, MainScene.Build);
            Player.RegisterScene("OnlineServices", ServiceScenes.BuildOnlineServices);
            Player.RegisterScene("PurchaseServices", ServiceScenes.BuildPurchaseServices);
            Player.RegisterScene("DeltaDNAServices", ServiceScenes.BuildDeltaDNAServices);
            Player.RegisterScene("GameServices", ServiceScenes.BuildGameServices);
            Player.RegisterScene("Game", GameScene.Build);
            Player.RegisterScene("SceneReseter", () => { });
        }
    }
}
