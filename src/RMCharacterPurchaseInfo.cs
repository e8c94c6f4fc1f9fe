using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of one character; short names keep the save small.
/// </summary>
[Serializable]
public class RMCharacterPurchaseInfo
{
    /// <summary>Character key.</summary>
    public string Id;
    /// <summary>Unlocked skin slots (SkinIndexMapper indices).</summary>
    public List<short> Sk = new List<short>();
    /// <summary>Owned.</summary>
    public bool Ow;
    /// <summary>Equipped skin slot.</summary>
    public short Eq;
    /// <summary>Last play date.</summary>
    public DateTime LP;
    /// <summary>Last boost (rewarded ad) date.</summary>
    public DateTime LB;
    /// <summary>FollowersStatus as int.</summary>
    public int FS;
}
