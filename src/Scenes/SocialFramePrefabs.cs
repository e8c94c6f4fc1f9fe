using RowanMcpaddles;

namespace Scenes
{
    /// <summary>What the progress and social frames' prefabs hold beyond their placeholder views.</summary>
    public static class SocialFramePrefabs
    {
        public static void Complete(RMFrameManager manager)
        {
        }
    }
}
