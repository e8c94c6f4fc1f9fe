/// <summary>
/// Obstacle kinds; Obstacle passes the one hit to Boat.HitObstacle.
/// </summary>
public enum ObstacleType
{
    Moving,
    Stationary,
    Land,
    Chaser,
    Projectile
}
