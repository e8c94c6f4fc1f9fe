/*
 * Empty GameEvent for a character reload; its type is its only data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class CharacterReloadEvent : GameEvent
	{
	}
}
