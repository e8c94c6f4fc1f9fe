namespace Lanretor.PlayFab
{
    /// <summary>
    /// How an article is shown; Default is the zero value.
    /// </summary>
    public enum PlayFabArticleType
    {
        Default,
        Preview,
        Banner
    }
}
