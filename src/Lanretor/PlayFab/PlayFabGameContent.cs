namespace Lanretor.PlayFab
{
    /// <summary>
    /// One thing a gift or promo item grants; type is "coins" or "premium" for the gift grants.
    /// </summary>
    public class PlayFabGameContent
    {
        public string contentID;
        public string name;
        public string type;
        public int quantity;
    }
}
