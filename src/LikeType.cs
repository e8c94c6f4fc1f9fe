/// <summary>
/// Enumerates three like kinds, named Hrt, LOL and Wow.
/// </summary>
public enum LikeType
{
    Hrt,
    LOL,
    Wow
}
