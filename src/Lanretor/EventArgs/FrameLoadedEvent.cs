using Lanretor.Events;

namespace Lanretor.EventArgs
{
	/// <summary>
	/// Raised when a frame has loaded; key is the frame's Identifier.
	/// </summary>
	public class FrameLoadedEvent : GameEvent
	{
		public string key;

		public FrameLoadedEvent(string key)
		{
			this.key = key;
		}
	}
}
