/// <summary>
/// Kind of splasher; Default is the value an unset field holds.
/// </summary>
public enum SplasherType
{
    Default,
    Boat,
    Body
}
