/*
 * Saved state of the character trial offer; a new instance starts GamesUntilTrial at
 * Balance.TRIAL_COUNTER_REJECT and LastTrialDate at the local time of creation.
 */
using System;

/// <summary>
/// State of the character trial offer.
/// </summary>
[Serializable]
public class TrialInfo
{
    public CharacterSkinItem TrialCharacter;
    public int GamesUntilTrial = Balance.TRIAL_COUNTER_REJECT;
    public int TriesLeft;
    public bool IsTrying;
    public bool HasTried;
    public DateTime LastTrialDate = DateTime.Now;

    /// <summary>
    /// Replaces the trial character and skin, leaving the counters and flags unchanged.
    /// </summary>
    public void SetNextTrialCharacter(string characterKey, string skinKey)
    {
        TrialCharacter = new CharacterSkinItem { characterKey = characterKey, skinKey = skinKey };
    }
}
