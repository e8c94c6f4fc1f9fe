/// <summary>
/// Where savings come from; the only source is a gachapon duplicate.
/// </summary>
public enum SavingsSource
{
    GachaponDuplicate
}
