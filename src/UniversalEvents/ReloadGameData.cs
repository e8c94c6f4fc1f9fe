/*
 * Empty GameEvent named ReloadGameData; it carries no data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class ReloadGameData : GameEvent
	{
	}
}
