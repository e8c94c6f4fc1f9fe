/*
 * Notification kinds; ACHIEVEMENT is the only one defined.
 */
namespace Notifications
{
    public enum NotificationType
    {
        ACHIEVEMENT
    }
}
