using System;

namespace Evvovik.Tray.WinForms.CadCamAppConnector
{
	/// <summary>
	///   Provides external functions to JavaScript in the connect-apps window.
	/// </summary>
	public class ConnectAppsHost
	{
		/// <summary>
		/// Raised by the page's closeWindow() to indicate that the window should be closed.
		/// </summary>
		public event EventHandler<EventArgs> WindowClosing;

		public void CloseWindow()
		{
			WindowClosing?.Invoke(this, EventArgs.Empty);
		}
	}
}
