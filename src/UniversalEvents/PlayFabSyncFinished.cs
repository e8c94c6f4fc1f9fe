/*
 * Empty GameEvent for a finished PlayFab sync; its type is its only data.
 */
using Lanretor.Events;

namespace UniversalEvents
{
	public class PlayFabSyncFinished : GameEvent
	{
	}
}
