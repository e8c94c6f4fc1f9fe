// Stand-in for the Simple Android Notifications plug-in (Assets.SimpleAndroidNotifications): logs each request.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>Small icons; Rowan is this project's own.</summary>
    public enum NotificationIcon
    {
        Bell,
        Rowan
    }

    public static class NotificationManager
    {
        public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            Debug.Log("[Notifications] in " + delay.TotalSeconds + " s: " + title + " | " + message + " | " + smallIcon);
        }
    }
}
