/*
 * Event carrying the key of a pressed button, set at construction.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class ButtonPressEvent : GameEvent
	{
		public string key;

		public ButtonPressEvent(string key)
		{
			this.key = key;
		}
	}
}
