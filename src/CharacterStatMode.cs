/// <summary>
/// The stat a CharacterStatItem row shows.
/// </summary>
public enum CharacterStatMode
{
    Speed,
    Handling,
    Jump
}
