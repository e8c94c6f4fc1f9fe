/// <summary>
/// Where a capsule was bought; CharacterSelection is the zero value.
/// </summary>
public enum GachaponPurchaseLocation
{
    CharacterSelection,
    RunResults
}
