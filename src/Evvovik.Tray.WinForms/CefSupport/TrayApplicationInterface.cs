using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Evvovik.Tray.WinForms.Notifications;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   Provides external functions to JavaScript in the tray window ("hostInterface").
	/// </summary>
	public class TrayApplicationInterface
	{
		public event EventHandler<EventArgs> WindowClosing;

		public event EventHandler<EventArgs> WindowShowing;

		public event EventHandler<EventArgs> ApplicationClosing;

		public event EventHandler<LanguageChangingEventArgs> LanguageChanging;

		public event EventHandler<NotificationReceivingEventArgs> NotificationsReceiving;

		/// <summary>
		/// Raised with the URL that the page wants to see in a browser window.
		/// </summary>
		public event EventHandler<string> BrowserOpening;

		public void CloseWindow()
		{
			WindowClosing?.Invoke(this, EventArgs.Empty);
		}

		public void ShowWindow()
		{
			WindowShowing?.Invoke(this, EventArgs.Empty);
		}

		public void CloseApplication()
		{
			ApplicationClosing?.Invoke(this, EventArgs.Empty);
		}

		public void ChangeLanguage(string culture)
		{
			LanguageChanging?.Invoke(this, new LanguageChangingEventArgs(culture));
		}

		/// <summary>
		/// Hands over the page's notifications, a JSON array of <see cref="Notification"/>.
		/// </summary>
		public void SetNotifications(string notificationsJson)
		{
			var notifications = JsonConvert.DeserializeObject<List<Notification>>(notificationsJson) ?? new List<Notification>();
			NotificationsReceiving?.Invoke(this, new NotificationReceivingEventArgs(notifications));
		}

		public void OpenInBrowser(string url)
		{
			BrowserOpening?.Invoke(this, url);
		}
	}
}
