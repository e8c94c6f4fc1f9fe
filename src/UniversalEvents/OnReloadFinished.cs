/*
 * Empty GameEvent for a finished reload; it carries no data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class OnReloadFinished : GameEvent
	{
	}
}
