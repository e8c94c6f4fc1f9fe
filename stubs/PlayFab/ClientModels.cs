// Stand-in for the PlayFab SDK's client models (PlayFab.ClientModels): the requests and results the
// studio's wrappers use, with the SDK's member names.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Each class here carries only some of the SDK's fields and derives from nothing, whereas the
    /// SDK's requests and results derive from common base classes and hold more, such as
    /// SessionTicket on LoginResult.
    /// </summary>
    public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool ForceLink; }
    public class LinkFacebookAccountResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetUserDataRequest { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; public bool? IncludeFacebookFriends; }
    public class GetFriendLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    /// <summary>Position is 0-based.</summary>
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }

    public class GetFriendsListRequest { public bool? IncludeFacebookFriends; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public UserFacebookInfo FacebookInfo; }
    public class UserFacebookInfo { public string FacebookId; public string FullName; }

    public class GetPlayerProfileRequest { public string PlayFabId; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public string PlayFabId; public string DisplayName; public List<LinkedPlatformAccountModel> LinkedAccounts; }
    public class LinkedPlatformAccountModel { public LoginIdentityProvider? Platform; public string PlatformUserId; }
    /// <summary>
    /// Only three providers are listed, where the SDK's enum has many more.
    /// </summary>
    public enum LoginIdentityProvider { Unknown, Custom, Facebook }

    public class GetTitleNewsRequest { public int? Count; }
    public class GetTitleNewsResult { public List<TitleNewsItem> News; }
    public class TitleNewsItem { public string NewsId; public string Title; public string Body; public DateTime Timestamp; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetTimeRequest { }
    /// <summary>Server time, UTC.</summary>
    public class GetTimeResult { public DateTime Time; }

    public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson; public string Signature; public string CurrencyCode; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult { }
}
