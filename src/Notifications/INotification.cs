/*
 * Contract for a notification that has a name and reports its type.
 */
namespace Notifications
{
    public interface INotification
    {
        string Name { get; }

        NotificationType GetNotificationType();
    }
}
