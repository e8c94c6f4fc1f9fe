/*
 * Empty GameEvent named HideLogo; listeners react to its type alone.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class HideLogo : GameEvent
	{
	}
}
