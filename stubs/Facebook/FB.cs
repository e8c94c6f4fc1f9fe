// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login with read permissions that
// succeeds with a local user (answered on the next frame, as after the login dialog), logout, the
// access token, Graph API queries for the user's name, picture and friends answered locally, and
// app events and purchases written to the log. The login (access token) is kept in FacebookToken.json in
// persistentDataPath across launches until logout, as the SDK keeps it on the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        [JsonProperty] public string TokenString { get; internal set; }
        [JsonProperty] public string UserId { get; internal set; }
        [JsonProperty] public DateTime ExpirationTime { get; internal set; }
        [JsonProperty] public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        /// <summary>The local user the login answers with, and that user's friends (id, name).</summary>
        public const string LocalUserId = "100000000000001";
        public const string LocalUserName = "Local Player";
        public static readonly string[][] LocalFriends = { new[] { "100000000000002", "Ada River" }, new[] { "100000000000003", "Ben Paddle" } };

        /// <summary>Set by a test to make the next logins be cancelled by the user.</summary>
        public static bool CancelLogin;

        private static readonly List<Action> _pending = new List<Action>();

        static FB()
        {
            Player.OnUpdate += () =>
            {
                Action[] now = _pending.ToArray();
                _pending.Clear();
                foreach (Action a in now)
                {
                    a();
                }
            };
            Player.OnReset += () =>
            {
                _pending.Clear();
                IsInitialized = false;
                CancelLogin = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static string TokenFile => System.IO.Path.Combine(Application.persistentDataPath, "FacebookToken.json");

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            AccessToken kept = System.IO.File.Exists(TokenFile) ? JsonConvert.DeserializeObject<AccessToken>(System.IO.File.ReadAllText(TokenFile)) : null;
            AccessToken.CurrentAccessToken = kept != null && kept.ExpirationTime > DateTime.UtcNow ? kept : null;
            _pending.Add(() => onInitComplete?.Invoke());
        }

        /// <summary>
        /// This only logs; the SDK reports an app activation event to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("[FB] ActivateApp");
        }

        /// <summary>
        /// Login works here even before Init, unlike the SDK, which throws when FB.Init has not
        /// been called; no dialog is shown and every asked permission is granted.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            _pending.Add(() =>
            {
                var result = new Result();
                if (CancelLogin)
                {
                    result.Cancelled = true;
                    result.RawResult = "{\"cancelled\":true}";
                }
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken { TokenString = "local-token-" + Guid.NewGuid().ToString("N"), UserId = LocalUserId, ExpirationTime = DateTime.UtcNow.AddDays(60), Permissions = permissions?.ToList() ?? new List<string>() };
                    result.AccessToken = AccessToken.CurrentAccessToken;
                    System.IO.File.WriteAllText(TokenFile, JsonConvert.SerializeObject(result.AccessToken));
                    result.Set(new { access_token = result.AccessToken.TokenString, user_id = LocalUserId });
                }
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            System.IO.File.Delete(TokenFile);
        }

        /// <summary>
        /// Answers "me" (id, name), "{id}/picture" (a blank texture of the asked width and height),
        /// "me/friends" and "me/invitable_friends" (data: id, name) for the local user; anything else, or any query while logged out, gets an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The HTTP method and formData are ignored in this stub, whereas the SDK sends them
            // with the Graph request.
            _pending.Add(() =>
            {
                var result = new Result();
                string path = query.TrimStart('/').Split('?')[0];
                var args = query.Contains("?") ? query.Split('?')[1].Split('&').Select(a => a.Split('=')).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1]) : new Dictionary<string, string>();
                if (!IsLoggedIn)
                {
                    result.Error = "An active access token must be used to query information about the current user.";
                }
                else if (path == "me")
                {
                    result.Set(new { id = LocalUserId, name = LocalUserName });
                }
                else if (path == "me/friends" || path == "me/invitable_friends")
                {
                    result.Set(new { data = LocalFriends.Select(f => new { id = f[0], name = f[1] }) });
                }
                else if (path.EndsWith("/picture"))
                {
                    result.Texture = new Texture2D(args.ContainsKey("width") ? int.Parse(args["width"]) : 50, args.ContainsKey("height") ? int.Parse(args["height"]) : 50);
                    result.RawResult = "";
                }
                else
                {
                    result.Error = "Unsupported query: " + query;
                }
                callback?.Invoke(result);
            });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " " + JsonConvert.SerializeObject(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] LogPurchase " + logPurchase + " " + currency + " " + JsonConvert.SerializeObject(parameters));
        }

        private class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public string RawResult { get; set; }
            public bool Cancelled { get; set; }
            public AccessToken AccessToken { get; set; }
            public Texture2D Texture { get; set; }

            public void Set(object value)
            {
                RawResult = JsonConvert.SerializeObject(value);
                ResultDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(RawResult);
            }
        }
    }
}
