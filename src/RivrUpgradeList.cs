using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rivr economy: the follower cap, the coin rate and the upgrades in display order.
/// </summary>
[CreateAssetMenu(fileName = "RivrUpgradeList", menuName = "Lanretor/Rivr/Upgrade List")]
public class RivrUpgradeList : ScriptableObject
{
    public float baseMaxFollowers = 1000f;
    /// <summary>Coins per follower per hour.</summary>
    public float baseCoinRatePerFollower = 0.1f;
    public RivrUpgradeData[] upgrades = new RivrUpgradeData[0];

    public IEnumerable<RivrUpgradeData> GetRivrUpgradeList()
    {
        return upgrades;
    }

    /// <summary>
    /// Null for an unknown key.
    /// </summary>
    public RivrUpgradeData GetUpgradeDataForKey(string upgradeKey)
    {
        return System.Array.Find(upgrades, u => u.upgradeKey == upgradeKey);
    }
}
