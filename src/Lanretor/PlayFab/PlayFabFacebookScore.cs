namespace Lanretor.PlayFab
{
    /// <summary>
    /// A leaderboard row of a Facebook player; facebookId finds the profile picture.
    /// </summary>
    public class PlayFabFacebookScore
    {
        public string facebookId;
        public string name;
        public int score;
    }
}
