using System;

/// <summary>
/// Price in coins and bonus (a fraction) of one upgrade level.
/// </summary>
[Serializable]
public class RivrUpgradeLevelData
{
    public int price;
    public double upgradeValue;
}
