using System;
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// A promo set from title data, on sale between startDate and endDate (server time, UTC).
    /// items are all its product IDs; activeItems those still on sale to this player (none once the
    /// set was bought maxPurchases times in its window; 0 means no limit); lastShownIndex comes from
    /// the promo delegate.
    /// </summary>
    public class PlayFabPromoItemSet
    {
        public string setID;
        public string name;
        public DateTime startDate;
        public DateTime endDate;
        public int maxPurchases;
        public List<string> items = new List<string>();
        public List<string> activeItems = new List<string>();
        public int lastShownIndex;
    }
}
