/*
 * Empty GameEvent named QuickLoadShow; listeners react to its type alone.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class QuickLoadShow : GameEvent
	{
	}
}
