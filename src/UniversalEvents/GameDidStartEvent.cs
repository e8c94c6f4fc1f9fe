/*
 * Empty GameEvent for the start of a game; it carries no data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class GameDidStartEvent : GameEvent
	{
	}
}
