/// <summary>
/// Where an interstitial ad appeared in the game; Home is the only place.
/// </summary>
public enum InterstitialAdLocation
{
    Home
}
