/*
 * Empty GameEvent named QuickLoadHide; listeners react to its type alone.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class QuickLoadHide : GameEvent
	{
	}
}
