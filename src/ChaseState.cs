/// <summary>
/// Where the shark is in ChaserGameManager's chase.
/// </summary>
public enum ChaseState
{
    Hidden,
    Approaching,
    Attacking
}
