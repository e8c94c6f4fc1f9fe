/// <summary>
/// Rivr profile status values; NotApplicable is the only one defined.
/// </summary>
public enum RivrProfileStatus
{
    NotApplicable
}
