/// <summary>
/// Analytics fields for one Rivr upgrade purchase: character, upgrade, level, coins.
/// </summary>
public class RivrUpgradePurchasedData : AnalyticsData
{
    public string characterID, upgradeID;
    public int upgradeLevel, coinsSpent, coins;
    public bool discounted;
}
