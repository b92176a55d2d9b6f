/*
 * Turns each batch of notifications from the tray application interface into one priority and
 * reports it through NotificationPriorityChanged. For error or warning batches it raises PoppingUp
 * at once and again every 60 minutes. A later batch below warning stops the repeats, while further
 * error or warning batches leave a running timer as it is. Timer callbacks come from
 * System.Threading.Timer on a thread-pool thread, so PoppingUp subscribers cannot assume the UI
 * thread.
 */
using Evvovik.Tray.WinForms.CefSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Evvovik.Tray.WinForms.Notifications
{
    internal class NotificationHandler
    {
        private readonly TrayApplicationInterface _applicationInterface;
        private Timer _timer;

        public event EventHandler<EventArgs> PoppingUp;
        public event EventHandler<NotificationPriority> NotificationPriorityChanged;

        public NotificationHandler(TrayApplicationInterface applicationInterface)
        {
            _applicationInterface = applicationInterface ?? throw new ArgumentNullException(nameof(applicationInterface));
            _applicationInterface.NotificationsReceiving += HandleNotifications;
        }

        private void HandleNotifications(object sender, NotificationReceivingEventArgs e)
        {
            var priority = ExtractHighestPriority(e.Notifications.ToArray());
            // Fires for every batch, even when the priority has not changed.
            NotificationPriorityChanged?.Invoke(this, priority);

            if (priority == NotificationPriority.Error || priority == NotificationPriority.Warning)
            {
                OnPoppingUp();
                StartTimer();
                return;
            }
            StopTimer();
        }

        private NotificationPriority ExtractHighestPriority(ICollection<Notification> notifications)
        {
            var priority = NotificationPriority.NoNotifications;

            // Priority strings match exactly, including case. A batch of [normal, warning] gives
            // Warning. Notifications with no payload or an unknown priority still count as Normal,
            // while an empty batch gives NoNotifications.
            if (notifications.Any(notification => notification.Payload?.Priority == "error"))
            {
                priority = NotificationPriority.Error;
            }
            else if (notifications.Any(notification => notification.Payload?.Priority == "warning"))
            {
                priority = NotificationPriority.Warning;
            }
            else if (notifications.Any(notification => notification.Payload?.Priority == "normal"))
            {
                priority = NotificationPriority.Normal;
            }
            else if (notifications.Any())
            {
                priority = NotificationPriority.Normal;
            }

            return priority;
        }

        private void StartTimer()
        {
            var intervalInMinutes = 60;
            
            // A timer that is already running is kept, so repeated alarms do not restart the hour.
            if (_timer == null)
            {
                _timer = new Timer(state => OnPoppingUp(), null, TimeSpan.FromMinutes(intervalInMinutes), TimeSpan.FromMinutes(intervalInMinutes));
            }
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        private void OnPoppingUp()
        {
            PoppingUp?.Invoke(this, EventArgs.Empty);
        }
    }
}
