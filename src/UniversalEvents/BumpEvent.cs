using Lanretor.Events;

namespace UniversalEvents
{
	/// <summary>
	/// The boat hit something; GameManager shakes the camera (short for Minor, long otherwise).
	/// </summary>
	public class BumpEvent : GameEvent
	{
		public BumpType type;
	}
}
