namespace Lanretor.PlayFab
{
    /// <summary>
    /// Base of the list entries served from title data; id keys the list cells.
    /// </summary>
    public class PlayFabEntry
    {
        public string id;
    }
}
