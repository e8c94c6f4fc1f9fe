/// <summary>
/// Screens from which Rivr income can be collected, used in analytics.
/// </summary>
public enum RivrIncomeCollectLocation
{
    RivrSelection,
    RunResults
}
