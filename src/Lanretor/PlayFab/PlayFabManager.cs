/*
 * Wraps PlayFab client calls for one player. Login creates or reuses an account keyed by an id
 * kept in PlayerPrefs, and the other calls run in that session. A Facebook session, either open at
 * login or arriving later through FacebookManager's event, is linked to the account and its name
 * becomes the display name. Leaderboard, profile, picture, friends, news and time requests each
 * turn a result into a callback, and failures are logged where the caller gives no error callback.
 * The class also checks Google Play receipts as an IPurchaseValidator and loads local images named
 * by title data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Lanretor.Util;
using Lanretor.Social;
using Lanretor.Monetization;
using UnityEngine.Purchasing;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// The game's PlayFab account: login with an id kept on the device, the Facebook link, the
    /// leaderboard, profile, friends, news and time calls. Callbacks come a frame or more after the
    /// call; error callbacks may be null. Also checks purchase receipts for PurchaseManager.
    /// </summary>
    public class PlayFabManager : SingletonBehaviour<PlayFabManager>, IPurchaseValidator
    {
        /// <summary>
        /// PlayerPrefs key of the device's custom id; changing it makes every device create and use
        /// a new account.
        /// </summary>
        const string CUSTOM_ID_KEY = "PlayFabCustomId";

        /// <summary>
        /// Set by a successful Login; null until then.
        /// </summary>
        public string PlayFabId { get; private set; }

        /// <summary>
        /// The Facebook session the account is linked with.
        /// </summary>
        public FacebookManager facebookManager
        {
            get { return FacebookManager.Instance; }
        }

        void Start()
        {
            // Covers a Facebook login that happens after Login; Login itself handles a session
            // that is already open.
            facebookManager.LoggedInWithReadPermissions += (fb, result) => LinkFacebook();
        }

        /// <summary>
        /// Logs in with this device's id, creating the account on first use; links Facebook when
        /// its session is already open.
        /// </summary>
        public void Login(Action<PlayFabManager> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            // Empty means no id is stored yet. The first run makes a GUID and saves it at once, so
            // the same account is reused after a restart.
            string customId = PlayerPrefs.GetString(CUSTOM_ID_KEY, string.Empty);
            if (customId == string.Empty)
            {
                customId = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(CUSTOM_ID_KEY, customId);
                PlayerPrefs.Save();
            }
            // CreateAccount makes the account on first use of a new id; later logins with the same
            // id reach that same account.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, result =>
            {
                PlayFabId = result.PlayFabId;
                if (facebookManager.IsLoggedIn)
                {
                    LinkFacebook();
                }
                // Runs without waiting for the Facebook link, which finishes later on its own.
                resultCallback(this);
            }, error => errorCallback(this, error.GenerateErrorReport()));
        }

        /// <summary>
        /// Links the Facebook account to this PlayFab account (taking it from any other) and uses the
        /// Facebook name as the display name.
        /// </summary>
        void LinkFacebook()
        {
            // Needs an open Facebook session for its token. The name is copied only after the link
            // succeeds; a failed link is logged and stops there.
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = AccessToken.CurrentAccessToken.TokenString, ForceLink = true }, linked =>
            {
                FB.API("me?fields=name", HttpMethod.GET, me =>
                {
                    // A failed name request is dropped and the display name stays as it was.
                    if (me.Error == null)
                    {
                        // No result callback: a successful name update is not reported, and a
                        // failure is only logged.
                        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = (string)me.ResultDictionary["name"] }, null, LogError);
                    }
                });
            }, LogError);
        }

        /// <summary>
        /// Stands in as the error callback for calls whose caller supplies none.
        /// </summary>
        static void LogError(PlayFabError error)
        {
            Debug.LogWarning("PlayFab: " + error.GenerateErrorReport());
        }

        public void FetchNews(int count, Action<PlayFabManager, List<TitleNewsItem>> resultCallback)
        {
            // count caps how many news items come back; a failure is only logged, so the callback
            // may never run.
            PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest { Count = count }, result => resultCallback(this, result.News), LogError);
        }

        public void FetchTime(Action<PlayFabManager, DateTime> resultCallback)
        {
            // Server time, independent of the device clock; on failure only a log entry is written
            // and the callback does not run.
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result => resultCallback(this, result.Time), LogError);
        }

        /// <summary>
        /// The first 100 of the statistic, among Facebook friends or among all players.
        /// </summary>
        public void FetchLeaderboardFeaturedScores100(string statisticName, bool friendsOnly, Action<PlayFabManager, List<PlayerLeaderboardEntry>> resultCallback)
        {
            // Both branches accept a null resultCallback and cap the list at 100 rows; failures
            // are only logged.
            if (friendsOnly)
            {
                PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest { StatisticName = statisticName, MaxResultsCount = 100, IncludeFacebookFriends = true },
                    result => resultCallback?.Invoke(this, result.Leaderboard), LogError);
            }
            else
            {
                PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, MaxResultsCount = 100 },
                    result => resultCallback?.Invoke(this, result.Leaderboard), LogError);
            }
        }

        public void SubmitLeaderboardScore(string statisticName, EncryptedInt score)
        {
            // The score becomes the statistic's value; success is not reported and failures are
            // logged.
            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
            {
                Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = statisticName, Value = score } }
            }, null, LogError);
        }

        /// <summary>
        /// The Facebook picture of the player's linked account.
        /// </summary>
        public void FetchProfilePicture(string playFabId, int width, int height, Action<PlayFabManager, Texture2D> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = playFabId }, result =>
            {
                // The first linked account whose platform is Facebook is used, and its
                // PlatformUserId is the Facebook id for the picture request.
                foreach (LinkedPlatformAccountModel account in result.PlayerProfile.LinkedAccounts)
                {
                    if (account.Platform == LoginIdentityProvider.Facebook)
                    {
                        FetchFacebookPicture(account.PlatformUserId, width, height, resultCallback, errorCallback);
                        return;
                    }
                }
                // Reached when no linked account is a Facebook one.
                errorCallback?.Invoke(this, "No Facebook account linked to " + playFabId);
            }, error => errorCallback?.Invoke(this, error.GenerateErrorReport()));
        }

        public void FetchProfilePicture(PlayFabFacebookScore entry, int width, int height, Action<PlayFabManager, Texture2D> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            // Skips the profile lookup, because the row already carries the Facebook id.
            FetchFacebookPicture(entry.facebookId, width, height, resultCallback, errorCallback);
        }

        void FetchFacebookPicture(string facebookId, int width, int height, Action<PlayFabManager, Texture2D> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            // For id 123 at 64 by 64 the request is "/123/picture?width=64&height=64", and
            // result.Texture holds the picture.
            FB.API(string.Format("/{0}/picture?width={1}&height={2}", facebookId, width, height), HttpMethod.GET, result =>
            {
                if (result.Error == null)
                {
                    resultCallback(this, result.Texture);
                }
                else
                {
                    errorCallback?.Invoke(this, result.Error);
                }
            });
        }

        public void FetchProfileName(string playFabId, Action<PlayFabManager, string> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = playFabId }, result =>
            {
                // A profile whose display name was never set, for example by LinkFacebook, goes to
                // the error callback instead.
                if (result.PlayerProfile.DisplayName != null)
                {
                    resultCallback(this, result.PlayerProfile.DisplayName);
                }
                else
                {
                    errorCallback?.Invoke(this, "No display name for " + playFabId);
                }
            }, error => errorCallback?.Invoke(this, error.GenerateErrorReport()));
        }

        public void FetchFriendsList(Action<PlayFabManager, List<FriendInfo>> resultCallback, Action<PlayFabManager, string> errorCallback)
        {
            // Includes Facebook friends; the error callback may be null.
            PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest { IncludeFacebookFriends = true }, result => resultCallback(this, result.Friends),
                error => errorCallback?.Invoke(this, error.GenerateErrorReport()));
        }

        /// <summary>
        /// The server accepts each receipt once; its refusal names the ValidationResult.
        /// </summary>
        public void ValidatePurchase(Product product, Action<ValidationResult> callback)
        {
            // The price is sent in hundredths: 0.99 becomes 99, and the uint cast drops any
            // fraction left after multiplying, so 1.995 becomes 199.
            PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
            {
                ReceiptJson = product.receipt,
                CurrencyCode = product.metadata.isoCurrencyCode,
                PurchasePrice = (uint)(product.metadata.localizedPrice * 100)
            }, result => callback(ValidationResult.Success), error =>
            {
                ValidationResult reason;
                // An outage or a missing login is reported as ConnectionError rather than as a
                // fault in the receipt.
                if (error.Error == PlayFabErrorCode.ServiceUnavailable || error.Error == PlayFabErrorCode.NotAuthenticated)
                {
                    callback(ValidationResult.ConnectionError);
                }
                else
                {
                    // Other codes map by name: a PlayFab error code whose name equals a
                    // ValidationResult member becomes that member, and anything else becomes
                    // Unknown.
                    callback(Enum.TryParse(error.Error.ToString(), out reason) ? reason : ValidationResult.Unknown);
                }
            });
        }

        /// <summary>
        /// Loads an image that title data names by a path relative to the program's folder; an
        /// empty or missing path is an error.
        /// </summary>
        public static void LoadImage(string link, Action<Texture2D> resultCallback, Action<string> errorCallback)
        {
            // Path.Combine returns link unchanged when it is rooted, so absolute paths load as
            // well.
            string path = string.IsNullOrEmpty(link) ? null : Path.Combine(AppContext.BaseDirectory, link);
            if (path == null || !File.Exists(path))
            {
                errorCallback?.Invoke("Image not found: " + link);
                return;
            }
            // The 2 by 2 size is only a placeholder that LoadImage replaces with the decoded
            // image's size.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            // Called before LoadImage returns, since the file is read synchronously.
            resultCallback(texture);
        }
    }
}
