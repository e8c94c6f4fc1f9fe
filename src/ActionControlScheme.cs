/// <summary>
/// How the action (jump or stunt) is given; saved as int.
/// </summary>
public enum ActionControlScheme
{
    Tap = 0,
    SwipeUp = 1,
    Button = 2
}
