using Lanretor.Events;

namespace UniversalEvents
{
	public class DidPurchaseInapp : GameEvent
	{
		/// <summary>
		/// The product id or the store transaction id, as the raiser passes it.
		/// </summary>
		public string id;

		public DidPurchaseInapp(string id)
		{
			this.id = id;
		}
	}
}
