/// <summary>
/// Speed bands in ascending order, reported in SliceFailedData.speedLevel.
/// </summary>
public enum SpeedLevel
{
    Low,
    Medium,
    High
}
