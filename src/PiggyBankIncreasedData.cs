/// <summary>
/// Analytics event for coins saved into the piggy bank, with their source.
/// </summary>
public class PiggyBankIncreasedData : AnalyticsData
{
    public int coinsSaved;
    public SavingsSource savingsSource;
}
