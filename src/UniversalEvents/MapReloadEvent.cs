/*
 * Empty GameEvent for a map reload; its type is its only data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class MapReloadEvent : GameEvent
	{
	}
}
