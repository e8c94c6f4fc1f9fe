using System;

/// <summary>
/// Current gachapon weights (they move with the pity rules) and the freebie counters.
/// </summary>
[Serializable]
public class RMGachaponOdds
{
    public float CommonAccOdds = Balance.GO_COMMON_SKIN_BASE;
    public float CommonCharOdds = Balance.GO_COMMON_CHAR_BASE;
    public float RareAccOdds = Balance.GO_RARE_SKIN_BASE;
    public float RareCharOdds = Balance.GO_RARE_CHAR_BASE;
    public float EpicAccOdds = Balance.GO_EPIC_SKIN_BASE;
    public float EpicCharOdds = Balance.GO_EPIC_CHAR_BASE;
    public int RareFreebieCount;
    public int EpicFreebieCount;
}
