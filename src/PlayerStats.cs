using System;
using System.Collections.Generic;

/// <summary>
/// Bests of the runs and the achievement tallies and flags, keyed by id.
/// </summary>
[Serializable]
public class PlayerStats
{
    public int BestCoins;
    public int BestCoinsNoDeath;
    public float BestDistance;
    public float BestDistanceNoDeath;
    public Dictionary<string, double> AchTallies = new Dictionary<string, double>();
    public Dictionary<string, bool> AchClaimStatus = new Dictionary<string, bool>();
    public Dictionary<string, bool> AchCompletionNotified = new Dictionary<string, bool>();
}
