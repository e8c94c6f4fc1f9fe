// Stand-in for the PlayFab service (the game's server): an in-process server that keeps accounts,
// player data, statistics and used receipts in a JSON file in persistentDataPath and serves title
// news and title data from TitleData.json beside the program (a file a user can edit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Imitates the PlayFab service inside the program, where the real SDK sends each request over
    /// the network. Call checks Offline and login, runs the handler at once on local data, and
    /// queues the result or error. Deliver then passes it to the callbacks on the next
    /// Player.OnUpdate. Player.OnReset drops the cached Store, the queued callbacks and the
    /// logged-in id but keeps the file, which Data reads again.
    /// </summary>
    public static class PlayFabServer
    {
        /// <summary>Set by a test to make every call fail as if the server were unreachable.</summary>
        public static bool Offline;

        private static Store _store;
        private static readonly List<Action> _pending = new List<Action>();

        static PlayFabServer()
        {
            Player.OnUpdate += Deliver;
            Player.OnReset += () =>
            {
                Offline = false;
                _store = null;
                _pending.Clear();
                PlayFabClientAPI.CurrentPlayFabId = null;
            };
        }

        public static string StorePath => Path.Combine(Application.persistentDataPath, "PlayFabServer.json");
        public static string TitleDataPath => Path.Combine(AppContext.BaseDirectory, "TitleData.json");

        /// <summary>Runs a request now and hands its result or error to the caller on the next frame.</summary>
        internal static void Call<T>(Func<T> handler, Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin = true)
        {
            T result = default(T);
            PlayFabError error = null;
            if (Offline)
            {
                error = new PlayFabError(PlayFabErrorCode.ServiceUnavailable, "Could not reach the server");
            }
            else if (needsLogin && PlayFabClientAPI.CurrentPlayFabId == null)
            {
                error = new PlayFabError(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            else
            {
                try
                {
                    result = handler();
                }
                catch (PlayFabException e)
                {
                    error = e.Error;
                }
            }
            _pending.Add(() =>
            {
                if (error == null)
                {
                    resultCallback?.Invoke(result);
                }
                else
                {
                    errorCallback?.Invoke(error);
                }
            });
        }

        private static void Deliver()
        {
            // The queue is copied and cleared first, so a callback that makes another call is
            // answered on the following update, not within this loop.
            Action[] now = _pending.ToArray();
            _pending.Clear();
            foreach (Action a in now)
            {
                a();
            }
        }

        internal static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _store = File.Exists(StorePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(StorePath)) : new Store();
                }
                return _store;
            }
        }

        internal static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(_store, Formatting.Indented));
        }

        internal static Account Me => Data.Players[PlayFabClientAPI.CurrentPlayFabId];

        internal static Account Find(string playFabId)
        {
            Account account;
            if (playFabId == null || !Data.Players.TryGetValue(playFabId, out account))
            {
                throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "Account not found: " + playFabId);
            }
            return account;
        }

        /// <summary>The title file as shipped: "News" (title news) and "Data" (title data; values that are not strings are served as JSON text).</summary>
        internal static TitleFile Title => JsonConvert.DeserializeObject<TitleFile>(File.ReadAllText(TitleDataPath));

        internal static List<PlayerLeaderboardEntry> Rank(string statistic, IEnumerable<Account> players, int start, int max)
        {
            return players.Where(p => p.Statistics.ContainsKey(statistic))
                .OrderByDescending(p => p.Statistics[statistic])
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[statistic], Position = i })
                .Skip(start).Take(max).ToList();
        }

        internal class Store
        {
            public Dictionary<string, string> CustomIds = new Dictionary<string, string>();
            public Dictionary<string, Account> Players = new Dictionary<string, Account>();
            public List<string> UsedReceipts = new List<string>();
        }

        internal class Account
        {
            public string PlayFabId;
            public string DisplayName;
            public string FacebookId;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        internal class TitleFile
        {
            public List<NewsFileItem> News = new List<NewsFileItem>();
            public Dictionary<string, JToken> Data = new Dictionary<string, JToken>();
        }

        internal class NewsFileItem
        {
            public string NewsId;
            public string Title;
            public DateTime Timestamp;
            public JToken Body;
        }
    }

    public class PlayFabException : Exception
    {
        public PlayFabError Error;

        public PlayFabException(PlayFabErrorCode code, string message) : base(message)
        {
            Error = new PlayFabError(code, message);
        }
    }
}
