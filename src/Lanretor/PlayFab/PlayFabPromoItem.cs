using System.Collections.Generic;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// A promo bundle; productID is the store product that sells it.
    /// </summary>
    public class PlayFabPromoItem
    {
        public string productID;
        public string name;
        public string type;
        public string virtualCurrency;
        public int virtualPrice;
        public Dictionary<string, object> customData = new Dictionary<string, object>();
        public List<PlayFabGameContent> contents = new List<PlayFabGameContent>();
    }
}
