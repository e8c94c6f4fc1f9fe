/*
 * Bump strength carried by BumpEvent; Minor is the value an unset field holds.
 */
namespace UniversalEvents
{
	public enum BumpType
	{
		Minor,
		Major
	}
}
