using Characters;

/// <summary>
/// Tuning values of the economy.
/// </summary>
public static class Balance
{
    public const int MAX_DAILY_POST_AD_VIEWS = 3;
    public const int GACHAPON_COST = 500;
    public const int TUTORIAL_RIVR_GAMES_UNTIL = 3;
    public const int TRIAL_COUNTER_ACCEPT = 10;
    public const int TRIAL_COUNTER_REJECT = 5;
    public const int RARE_FREEBIE_COUNT = 5;
    public const int EPIC_FREEBIE_COUNT = 10;

    // Gachapon base weights (GO = gachapon odds).
    public const float GO_COMMON_SKIN_BASE = 40;
    public const float GO_COMMON_CHAR_BASE = 40;
    public const float GO_RARE_SKIN_BASE = 8;
    public const float GO_RARE_CHAR_BASE = 6;
    public const float GO_EPIC_SKIN_BASE = 4;
    public const float GO_EPIC_CHAR_BASE = 2;

    /// <summary>
    /// Piggy bank coins paid for a duplicate gachapon prize.
    /// </summary>
    public static int GachaDuplicatePiggyBank(CharacterRarity rarity)
    {
        switch (rarity)
        {
            case CharacterRarity.Rare: return 150;
            case CharacterRarity.Epic: return 400;
            case CharacterRarity.Legendary: return 1000;
            default: return 50;
        }
    }
}
