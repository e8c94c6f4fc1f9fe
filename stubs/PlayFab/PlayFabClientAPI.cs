// Stand-in for the PlayFab SDK's client API (PlayFab.PlayFabClientAPI): the calls the studio's
// wrappers make, answered by PlayFabServer; callbacks arrive on the next frame, as the real
// SDK's do after the web request.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        internal static string CurrentPlayFabId;

        public static bool IsClientLoggedIn()
        {
            return CurrentPlayFabId != null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                var store = PlayFabServer.Data;
                string id;
                bool created = false;
                if (!store.CustomIds.TryGetValue(request.CustomId ?? "", out id))
                {
                    if (!request.CreateAccount)
                    {
                        throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                    }
                    id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                    store.CustomIds[request.CustomId] = id;
                    store.Players[id] = new PlayFabServer.Account { PlayFabId = id };
                    PlayFabServer.Save();
                    created = true;
                }
                CurrentPlayFabId = id;
                return new LoginResult { PlayFabId = id, NewlyCreated = created };
            }, resultCallback, errorCallback, false);
        }

        /// <summary>The server asks Facebook (its stand-in) whose token this is.</summary>
        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                var token = Facebook.Unity.AccessToken.CurrentAccessToken;
                if (token == null || token.TokenString != request.AccessToken)
                {
                    throw new PlayFabException(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
                }
                foreach (var other in PlayFabServer.Data.Players.Values.Where(p => p.FacebookId == token.UserId))
                {
                    if (!request.ForceLink)
                    {
                        throw new PlayFabException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Facebook account already linked");
                    }
                    other.FacebookId = null;
                }
                PlayFabServer.Me.FacebookId = token.UserId;
                PlayFabServer.Save();
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                PlayFabServer.Me.DisplayName = request.DisplayName;
                PlayFabServer.Save();
                return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName };
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                // Every record of the asked player comes back, also for another player, whereas
                // the service returns only the public records of another player.
                var data = PlayFabServer.Find(request.PlayFabId ?? CurrentPlayFabId).Data;
                return new GetUserDataResult
                {
                    Data = data.Where(kv => request.Keys == null || request.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value)
                };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                foreach (var kv in request.Data)
                {
                    PlayFabServer.Me.Data[kv.Key] = new UserDataRecord { Value = kv.Value, LastUpdated = DateTime.UtcNow };
                }
                PlayFabServer.Save();
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                // Each value replaces the stored one; the service can instead keep the largest,
                // smallest or summed value, as set for the statistic.
                foreach (var s in request.Statistics)
                {
                    PlayFabServer.Me.Statistics[s.StatisticName] = s.Value;
                }
                PlayFabServer.Save();
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() => new GetLeaderboardResult
            {
                Leaderboard = PlayFabServer.Rank(request.StatisticName, PlayFabServer.Data.Players.Values, request.StartPosition, request.MaxResultsCount ?? 10)
            }, resultCallback, errorCallback);
        }

        /// <summary>The player and the players linked to Facebook (every Facebook player counts as a friend here).</summary>
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetFriendLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() => new GetFriendLeaderboardResult
            {
                Leaderboard = PlayFabServer.Rank(request.StatisticName, PlayFabServer.Data.Players.Values.Where(p => p == PlayFabServer.Me || (request.IncludeFacebookFriends == true && p.FacebookId != null)), request.StartPosition, request.MaxResultsCount ?? 10)
            }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // Only Facebook-linked players are listed, and none unless IncludeFacebookFriends is
            // true; the service's list also holds friends added by PlayFab ID.
            PlayFabServer.Call(() => new GetFriendsListResult
            {
                Friends = PlayFabServer.Data.Players.Values.Where(p => p != PlayFabServer.Me && request.IncludeFacebookFriends == true && p.FacebookId != null)
                    .Select(p => new FriendInfo { FriendPlayFabId = p.PlayFabId, TitleDisplayName = p.DisplayName, FacebookInfo = new UserFacebookInfo { FacebookId = p.FacebookId } }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                var p = PlayFabServer.Find(request.PlayFabId);
                var profile = new PlayerProfileModel { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, LinkedAccounts = new List<LinkedPlatformAccountModel>() };
                if (p.FacebookId != null)
                {
                    profile.LinkedAccounts.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = p.FacebookId });
                }
                return new GetPlayerProfileResult { PlayerProfile = profile };
            }, resultCallback, errorCallback);
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() => new GetTitleNewsResult
            {
                News = PlayFabServer.Title.News.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10)
                    .Select(n => new TitleNewsItem { NewsId = n.NewsId, Title = n.Title, Timestamp = n.Timestamp, Body = AsText(n.Body) }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() => new GetTitleDataResult
            {
                Data = PlayFabServer.Title.Data.Where(kv => request.Keys == null || request.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => AsText(kv.Value))
            }, resultCallback, errorCallback);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() => new GetTimeResult { Time = DateTime.UtcNow }, resultCallback, errorCallback);
        }

        /// <summary>A receipt is valid once: empty receipts are invalid, a second use is refused.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServer.Call(() =>
            {
                // Only emptiness and reuse are checked, and the signature and price are ignored,
                // whereas the service verifies the purchase with Google Play.
                if (string.IsNullOrEmpty(request.ReceiptJson))
                {
                    throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
                }
                if (PlayFabServer.Data.UsedReceipts.Contains(request.ReceiptJson))
                {
                    throw new PlayFabException(PlayFabErrorCode.ReceiptAlreadyUsed, "Receipt already used");
                }
                PlayFabServer.Data.UsedReceipts.Add(request.ReceiptJson);
                PlayFabServer.Save();
                return new ValidateGooglePlayPurchaseResult();
            }, resultCallback, errorCallback);
        }

        private static string AsText(JToken token)
        {
            return token == null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }
}
