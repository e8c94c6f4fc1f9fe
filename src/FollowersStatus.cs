/// <summary>
/// Direction of a character's last follower change; saved as int (Equal = 0 for a new save).
/// </summary>
public enum FollowersStatus
{
    Equal,
    Up,
    Down
}
