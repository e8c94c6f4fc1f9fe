/// <summary>
/// Told which upgrade was picked, named by its upgrade key.
/// </summary>
public interface IRivrUpgradeSelect
{
    void DidSelectItem(string upgradeKey);
}
