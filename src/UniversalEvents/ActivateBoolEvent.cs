using Lanretor.Events;

namespace UniversalEvents
{
	/// <summary>
	/// Switches the object registered under ObjectKey on or off (e.g. "CoinFrameLock").
	/// </summary>
	public class ActivateBoolEvent : GameEvent
	{
		public string ObjectKey;
		public bool IsActive;
	}
}
