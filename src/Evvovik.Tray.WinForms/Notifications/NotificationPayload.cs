/*
 * Carries a notification's priority as a string, such as "error" or "warning".
 */
namespace Evvovik.Tray.WinForms.Notifications
{
    public class NotificationPayload
    {
        public string Priority { get; set; }
    }
}
