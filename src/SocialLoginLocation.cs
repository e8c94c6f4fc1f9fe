/// <summary>
/// Screen a social login event is reported from, in the login payloads.
/// </summary>
public enum SocialLoginLocation
{
    Leaderboards,
    Settings
}
