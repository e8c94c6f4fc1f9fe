using System;
using UnityEngine;

/// <summary>
/// One Rivr upgrade; levelData[i] is level i + 1 (at least maxLevel entries).
/// </summary>
[Serializable]
public class RivrUpgradeData
{
    public string upgradeKey;
    public int maxLevel;
    public RivrUpgradeLevelData[] levelData;
    public Sprite icon;
}
