using System;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Base of a save kept locally and on the server; the timestamp tells which copy is newer.
    /// </summary>
    [Serializable]
    public class PlayFabData
    {
        public DateTime DataTimestamp;
    }
}
