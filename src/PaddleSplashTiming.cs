/// <summary>
/// Two timing choices for a paddle splash: on enter or on exit.
/// </summary>
public enum PaddleSplashTiming
{
    OnEnter,
    OnExit
}
