/// <summary>
/// Told which item was picked, named by its character key.
/// </summary>
public interface IRivrItemSelect
{
    void DidSelectItem(string characterKey);
}
