namespace Scenes
{
    /// <summary>The additive service scenes; their objects are kept across scene loads.</summary>
    public static class ServiceScenes
    {
        public static void BuildOnlineServices()
        {
        }

        public static void BuildPurchaseServices()
        {
        }

        public static void BuildDeltaDNAServices()
        {
        }

        public static void BuildGameServices()
        {
        }
    }
}
