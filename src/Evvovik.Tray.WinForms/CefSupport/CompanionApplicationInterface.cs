using System;
using System.Collections.Generic;
using System.Threading;

using Newtonsoft.Json;

using Evvovik.Tray.WinForms.Discovery;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   Provides external functions to JavaScript in chrome.
	/// </summary>
	public class CompanionApplicationInterface
	{
		private readonly Discoverer _discoverer;

		private volatile CompanionAppServices _services;

		/// <summary>
		/// This event is raised by the JS CompanionApplicationInterface.closeWindow() function to indicate that the window should be closed.
		/// </summary>
		public event EventHandler<EventArgs> WindowClosing;

		public CompanionApplicationInterface(Discoverer discoverer)
		{
			_discoverer = discoverer;
			_services = CompanionAppServices.MakeFromServices(new List<IService>());

			_discoverer.DataUpdated += DiscovererOnDataUpdated;
		}

		public void CloseWindow()
		{
			OnWindowClosing();
		}

		protected virtual void OnWindowClosing()
		{
			WindowClosing?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets the current services from the discoverer.
		/// </summary>
		public string GetServices()
		{
			return JsonConvert.SerializeObject(_services);
		}

		/// <summary>
		/// Refreshes the current services in the discoverer and gets the new services.
		/// </summary>
		public string RefreshServices()
		{
			using var cts = new CancellationTokenSource();
			void HandleDataUpdated(object o, DiscovererDataUpdatedEventArgs args)
			{
				cts.Cancel();
			}

			_discoverer.DataUpdated += HandleDataUpdated;
			try
			{
				var result = _discoverer.GetServicesAsync(cts.Token).GetAwaiter().GetResult();
				return JsonConvert.SerializeObject(CompanionAppServices.MakeFromServices(result.Services));
			}
			catch (OperationCanceledException) when (cts.IsCancellationRequested)
			{
				// A discovery that was already running finished first; its services are the current ones.
				return GetServices();
			}
			finally
			{
				_discoverer.DataUpdated -= HandleDataUpdated;
			}
		}

		private void DiscovererOnDataUpdated(object o, DiscovererDataUpdatedEventArgs discovererDataUpdatedEventArgs)
		{
			_services = CompanionAppServices.MakeFromServices(discovererDataUpdatedEventArgs.Services.Services);
		}
	}
}
