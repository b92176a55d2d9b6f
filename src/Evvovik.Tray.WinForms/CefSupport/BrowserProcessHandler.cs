using CefSharp;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	/// Implements events in the browser process related to the main application thread.
	/// The methods in this class will be called on the CEF UI thread unless otherwise indicated.
	/// </summary>
	public class BrowserProcessHandler : IBrowserProcessHandler
	{
		/// <summary>
		/// Called after CefManager.InitializeChromiumEmbeddedFramework() has completed.
		/// </summary>
		public void OnContextInitialized()
		{
			// No implementation is needed.
		}

		/// <summary>
		/// Called from any thread when work is scheduled on the UI thread via CefPostTask.
		/// </summary>
		/// <param name="delay">Indicates the number of milliseconds .</param>
		public void OnScheduleMessagePumpWork(long delay)
		{
			// No implementation is needed.
		}

		/// <summary>
		/// Release all resources.
		/// </summary>
		public void Dispose()
		{
			// No resources to dispose of.
		}
	}
}
