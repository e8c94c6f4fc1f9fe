/*
 * Wraps an achievement name as a notification whose type is always ACHIEVEMENT.
 */
using Lanretor;

namespace Notifications
{
	public class AchievementNotification : INotification
	{
		private string _name;

		public AchievementNotification (string name)
		{
			_name = name;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public NotificationType GetNotificationType ()
		{
			return NotificationType.ACHIEVEMENT;
		}
	}
}
