/// <summary>
/// Four trick directions; Up is the value an unset field holds.
/// </summary>
public enum TrickDirection
{
    Up,
    Down,
    Left,
    Right
}
