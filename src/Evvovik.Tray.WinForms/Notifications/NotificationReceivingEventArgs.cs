/*
 * Carries the notifications the page handed over. A null list is refused at construction, so
 * handlers never receive null.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Tray.WinForms.Notifications
{
    public class NotificationReceivingEventArgs : EventArgs
    {
        public IEnumerable<Notification> Notifications { get; }

        public NotificationReceivingEventArgs(IEnumerable<Notification> notifications)
        {
            Notifications = notifications ?? throw new ArgumentNullException(nameof(notifications));
        }
    }
}
