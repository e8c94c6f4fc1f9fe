/// <summary>
/// A gachapon result: its rarity and whether it is an accessory (skin) or a character.
/// </summary>
public enum GachaponRarity
{
    Common_Acc,
    Common_Char,
    Rare_Acc,
    Rare_Char,
    Epic_Acc,
    Epic_Char
}
