namespace Scenes
{
    /// <summary>The first scene: SystemRoot, GameDataManager, AudioManager and LoadingSceneRoot.</summary>
    public static class MainScene
    {
        public static void Build()
        {
        }
    }
}
