using System;
using System.Collections.Generic;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// A gift from title data. It is claimable between startDate and endDate (server time, UTC;
    /// missing means open), for the listed players only when playerIds is set, for players with at
    /// least minPurchases purchases, and for players who started before firstLoginBefore when set.
    /// </summary>
    public class PlayFabGift
    {
        public string giftID;
        public string title;
        public string message;
        public DateTime? startDate;
        public DateTime? endDate;
        public List<string> playerIds;
        public int minPurchases;
        public DateTime? firstLoginBefore;
        public List<PlayFabGameContent> contents = new List<PlayFabGameContent>();
    }
}
