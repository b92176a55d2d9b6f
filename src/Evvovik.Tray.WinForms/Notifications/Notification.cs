/*
 * Holds one notification: its id, announcement type, creation time, read flag and a payload
 * carrying its priority.
 */
using System;

namespace Evvovik.Tray.WinForms.Notifications
{
    public class Notification
    {
        public Guid Id { get; set; }
        public string AnnouncementType { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsRead { get; set; }
        public NotificationPayload Payload { get; set; }
    }
}
