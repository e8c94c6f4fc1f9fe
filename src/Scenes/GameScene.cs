namespace Scenes
{
    /// <summary>The "Game" scene: the run's managers, the camera, the boat, the shark and the river.</summary>
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
