/*
 * Notification severity, rising from none to Error; the tray context picks its icon from it.
 */
namespace Evvovik.Tray.WinForms.Notifications
{
    public enum NotificationPriority
    {
        NoNotifications,
        Normal,
        Warning,
        Error
    }
}
