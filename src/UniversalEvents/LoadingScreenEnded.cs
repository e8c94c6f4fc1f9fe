/*
 * Empty GameEvent for the end of the loading screen; it carries no data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class LoadingScreenEnded : GameEvent
	{
	}
}
