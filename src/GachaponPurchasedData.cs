/// <summary>
/// A capsule bought with coins (GachaponFrame); sent without parameters.
/// </summary>
public class GachaponPurchasedData : AnalyticsData
{
}
