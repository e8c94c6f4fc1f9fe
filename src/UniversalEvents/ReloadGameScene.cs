using Lanretor.Events;

namespace UniversalEvents
{
	/// <summary>
	/// Asks SystemRoot to reload the game scene: a quick replay with autoPlay, a hard reset with
	/// resetGameServices, otherwise a restart to the menu.
	/// </summary>
	public class ReloadGameScene : GameEvent
	{
		public bool autoPlay;
		public bool resetGameServices;
	}
}
