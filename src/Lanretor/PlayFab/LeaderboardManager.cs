using System.Collections.Generic;
using PlayFab.ClientModels;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Holds the leaderboard rows (friends and global) that the leaderboard view lists. The friends
    /// list is only fetched while online and logged in to Facebook, the global one while online.
    /// </summary>
    public class LeaderboardManager : SingletonBehaviour<LeaderboardManager>
    {
        public List<PlayerLeaderboardEntry> leaderboardListFriends = new List<PlayerLeaderboardEntry>();
        public List<PlayerLeaderboardEntry> leaderboardListGlobal = new List<PlayerLeaderboardEntry>();

        public void FetchHighScores()
        {
            PlayerDataManager.Instance.GetLeaderBoardsFriends((manager, entries) => leaderboardListFriends = entries);
            PlayerDataManager.Instance.GetLeaderBoardsGlobal((manager, entries) => leaderboardListGlobal = entries);
        }

        /// <summary>
        /// Drops the rows held (a new score changes the ranks) and fetches them again.
        /// </summary>
        public void ReloadAllHighScores()
        {
            leaderboardListFriends = new List<PlayerLeaderboardEntry>();
            leaderboardListGlobal = new List<PlayerLeaderboardEntry>();
            FetchHighScores();
        }
    }
}
