/// <summary>
/// Kinds of failure cause; Default is the first and zero value.
/// </summary>
public enum FailureReason
{
    Default,
    MovingObstacle,
    StationaryObstacle,
    RiverEdge,
    Chaser,
    Projectile
}
