/*
 * Fetches server time first and then the title data list of gifts. Each gift is checked against
 * that time and against what the Delegate reports about the player, and the claimable ones go to
 * the callback together with the time. Using server time keeps date windows independent of the
 * device clock. The Delegate must be set before fetching when any gift is listed. A failure in
 * either request goes to the error callback. A missing key gives an empty list rather than an
 * error.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Gifts from the title data key "Gifts" (a list of PlayFabGift), filtered by server time and
    /// by what the Delegate says about the player.
    /// </summary>
    public class PlayFabGiftManager : SingletonBehaviour<PlayFabGiftManager>
    {
        const string KEY = "Gifts";

        public IPlayFabGiftDelegate Delegate;

        public void FetchClaimableGifts(Action<PlayFabGiftManager, DateTime, List<PlayFabGift>> resultCallback, Action<PlayFabGiftManager, string> errorCallback)
        {
            // Time comes first so every gift in one fetch is judged against the same server
            // moment.
            PlayFabClientAPI.GetTime(new GetTimeRequest(), time =>
            {
                PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { KEY } }, result =>
                {
                    string json;
                    List<PlayFabGift> claimable = new List<PlayFabGift>();
                    // Without the key the callback still runs, with an empty list.
                    if (result.Data.TryGetValue(KEY, out json))
                    {
                        foreach (PlayFabGift gift in PlayFabSimpleJson.DeserializeObject<List<PlayFabGift>>(json))
                        {
                            if (IsClaimable(gift, time.Time))
                            {
                                claimable.Add(gift);
                            }
                        }
                    }
                    resultCallback(this, time.Time, claimable);
                }, error => errorCallback(this, error.GenerateErrorReport()));
            }, error => errorCallback(this, error.GenerateErrorReport()));
        }

        bool IsClaimable(PlayFabGift gift, DateTime now)
        {
            // startDate counts as open at that instant but endDate does not: a gift ending at
            // 12:00 is gone at 12:00:00. A null or empty playerIds admits everyone. minPurchases 0
            // admits any player. The && chain stops early, so once a date check fails the Delegate
            // is not asked.
            return (gift.startDate == null || gift.startDate <= now)
                && (gift.endDate == null || now < gift.endDate)
                && (gift.playerIds == null || gift.playerIds.Count == 0 || gift.playerIds.Contains(Delegate.GetPlayFabId()))
                && Delegate.GetPurchaseCount() >= gift.minPurchases
                && (gift.firstLoginBefore == null || Delegate.GetFirstLoginDate() < gift.firstLoginBefore)
                && !Delegate.HasClaimedGift(gift.giftID);
        }
    }
}
