/*
 * Runs the tray icon and its menu and connects background events to the windows. Discovery,
 * notification, language and page events can arrive on other threads, and OnUiThread moves them
 * onto the tray form's thread before any form or the icon is touched. The icon depends on two
 * pieces of state: whether a hub is known, which takes precedence, and the latest notification
 * priority. Discovery runs on a pool thread from construction until Dispose cancels it.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Evvovik.Tray.WinForms.CadCamAppConnector;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.Discovery;
using Evvovik.Tray.WinForms.Forms;
using Evvovik.Tray.WinForms.Notifications;
using Evvovik.Tray.WinForms.Properties;
using Evvovik.Tray.WinForms.Translations;

namespace Evvovik.Tray.WinForms
{
	/// <summary>
	///   The tray icon with its menu, and the wiring between discovery, notifications, the page's host calls and the windows.
	/// </summary>
	internal class TrayApplicationContext : ApplicationContext
	{
		private readonly ITranslationService _translationService;
		private readonly TrayAppForm _trayAppForm;
		private readonly NotifyIcon _notifyIcon;
		private readonly ToolStripMenuItem _openItem;
		private readonly ToolStripMenuItem _companionItem;
		private readonly ToolStripMenuItem _connectAppsItem;
		private readonly ToolStripMenuItem _exitItem;
		/// <summary>
		/// Cancelled in Dispose to stop the discovery run started at the end of the constructor.
		/// </summary>
		private readonly CancellationTokenSource _discoveryCancellation = new CancellationTokenSource();
		/// <summary>
		/// Icon for the latest notification priority. It starts as the no-notification icon and is
		/// shown only while a hub is known.
		/// </summary>
		private Icon _priorityIcon = Resources.RenvaNexTrayOK;
		/// <summary>
		/// False until discovery reports at least one server. An error sets it back to false.
		/// </summary>
		private bool _hasHub;

		public TrayApplicationContext(ITranslationService translationService, Discoverer discoverer, TrayApplicationInterface trayAppInterface,
			NotificationHandler notificationHandler, TrayAppForm trayAppForm, CompanionAppForm companionAppForm,
			ConnectAppsForm connectAppsForm, ConnectAppsHost connectAppsHost)
		{
			_translationService = translationService;
			_trayAppForm = trayAppForm;
			// The tray window's handle carries every call from other threads to the UI thread.
			_ = _trayAppForm.Handle;

			// Menu texts start empty and are filled by UpdateTexts in the current language.
			_openItem = new ToolStripMenuItem(string.Empty, null, (s, e) => ShowTrayWindow());
			_companionItem = new ToolStripMenuItem(string.Empty, null, (s, e) => ShowWindow(companionAppForm));
			_connectAppsItem = new ToolStripMenuItem(string.Empty, null, (s, e) => ShowWindow(connectAppsForm));
			_exitItem = new ToolStripMenuItem(string.Empty, null, (s, e) => ExitThread());
			// Keeps this initial icon until the first discovery result, error or priority change
			// calls UpdateIcon.
			_notifyIcon = new NotifyIcon
			{
				Icon = Resources.RenvaNexTrayNotDefined,
				ContextMenuStrip = new ContextMenuStrip { Items = { _openItem, _companionItem, _connectAppsItem, new ToolStripSeparator(), _exitItem } },
				Visible = true
			};
			_notifyIcon.MouseClick += (s, e) =>
			{
				if (e.Button == MouseButtons.Left)
				{
					ShowTrayWindow();
				}
			};
			_trayAppForm.SetPositionRelativeTo(_notifyIcon);
			UpdateTexts();

			_translationService.LanguageChanging += (s, e) => OnUiThread(UpdateTexts);
			discoverer.DataUpdated += (s, e) => OnUiThread(() =>
			{
				_trayAppForm.UpdateData(e.Services.Servers, e.Services.Services);
				// Example: one server found sets this to true, so the priority icon shows; zero
				// servers switch to the no-hub icon.
				_hasHub = e.Services.Servers.Count > 0;
				UpdateIcon();
			});
			discoverer.ErrorNotification += (s, e) => OnUiThread(() =>
			{
				// A discovery error counts as no hub until the next successful update.
				_hasHub = false;
				UpdateIcon();
			});
			notificationHandler.NotificationPriorityChanged += (s, priority) => OnUiThread(() =>
			{
				// Stored even without a hub, so the right icon appears as soon as a hub is found.
				_priorityIcon = IconOf(priority);
				UpdateIcon();
			});
			notificationHandler.PoppingUp += (s, e) => OnUiThread(ShowTrayWindow);
			// Each request opens a new browser window; no window is reused.
			trayAppInterface.BrowserOpening += (s, url) => OnUiThread(() => new BrowserForm(url).Show());
			trayAppInterface.ApplicationClosing += (s, e) => OnUiThread(ExitThread);
			// Hides the form rather than closing it, so the shared instance can be shown again
			// from the menu.
			connectAppsHost.WindowClosing += (s, e) => OnUiThread(connectAppsForm.Hide);

			// Started last, after every handler is subscribed, so no early update is lost. The
			// task is not awaited; only the token stops it.
			Task.Run(() => discoverer.Run(_discoveryCancellation.Token));
		}

		/// <summary>
		/// NoNotifications and any value not listed here fall to the OK icon.
		/// </summary>
		private static Icon IconOf(NotificationPriority priority)
		{
			switch (priority)
			{
				case NotificationPriority.Error:
					return Resources.RenvaNexTrayCritical;
				case NotificationPriority.Warning:
					return Resources.RenvaNexTrayCaution;
				case NotificationPriority.Normal:
					return Resources.RenvaNexTrayNotification;
				default:
					return Resources.RenvaNexTrayOK;
			}
		}

		private void UpdateIcon()
		{
			// Without a hub, the no-hub icon replaces any priority icon.
			_notifyIcon.Icon = _hasHub ? _priorityIcon : Resources.RenvaNexTrayNoHub;
		}

		private void UpdateTexts()
		{
			// Each key is passed with an English fallback text.
			_notifyIcon.Text = _translationService.GetTranslation("tray.tooltip", "Hub");
			_openItem.Text = _translationService.GetTranslation("tray.menu.open", "Open");
			_companionItem.Text = _translationService.GetTranslation("tray.menu.companion", "Companion");
			_connectAppsItem.Text = _translationService.GetTranslation("tray.menu.connectApps", "Connect apps");
			_exitItem.Text = _translationService.GetTranslation("tray.menu.exit", "Exit");
		}

		private void ShowTrayWindow()
		{
			ShowWindow(_trayAppForm);
		}

		private static void ShowWindow(Form form)
		{
			form.Show();
			// Activate after Show also brings an already open window to the front.
			form.Activate();
		}

		/// <summary>
		///   Events are raised on other threads; the forms and the icon are touched on the UI thread only.
		/// </summary>
		private void OnUiThread(Action action)
		{
			// After the tray form is disposed, late events are dropped instead of being invoked on
			// a destroyed handle.
			if (_trayAppForm.IsDisposed)
			{
				return;
			}
			if (_trayAppForm.InvokeRequired)
			{
				// Invoke blocks the raising thread until the action has run on the UI thread.
				_trayAppForm.Invoke(action);
			}
			else
			{
				action();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Runs when the container is disposed after Application.Run returns; discovery is
				// cancelled before the icon is removed.
				_discoveryCancellation.Cancel();
				_notifyIcon.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
