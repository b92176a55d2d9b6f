using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using CefSharp;

using Evvovik.Tray.WinForms.EmbeddedWebApp;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   Service for handling the chromium embedded framework.
	/// </summary>
	internal static class CefManager
	{
		/// <summary>
		/// Starts the Chromium Embeddded Framework processes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializeChromiumEmbeddedFramework()
		{
			// App.config's WebRootDirectories ("host=folder;...") serves the pages from folders, reloaded on a change.
			var webRootDirectories = ConfigurationManager.AppSettings["WebRootDirectories"];
			InitializeChromiumEmbeddedFramework(string.IsNullOrWhiteSpace(webRootDirectories)
				? new ResourceHandlerSchemeFactory()
				: (ISchemeHandlerFactory)new DebugResourceSchemeHandlerFactory(webRootDirectories
					.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(pair => pair.Split(new[] { '=' }, 2))
					.ToDictionary(pair => pair[0].Trim().ToLowerInvariant(), pair => pair[1].Trim())));
		}

		/// <summary>
		///   Shuts down all the active Chromium Embedded Framework processes.
		/// </summary>
		public static void Shutdown()
		{
			Cef.Shutdown();
		}

		/// <summary>
		/// Submits Cef settings, chooses the subprocess mode,
		/// and initializes the Cef process.
		/// </summary>
		/// <param name="schemeHandlerFactory">The scheme handler that is used to generate HTML based on a given embedded ResX resource.</param>
		private static void InitializeChromiumEmbeddedFramework(ISchemeHandlerFactory schemeHandlerFactory)
		{
			// Sets Cef settings for all browser instances.
			var cefSettings = new CefSettings
			{
				IgnoreCertificateErrors = true,
				CachePath = Application.LocalUserAppDataPath,
				// logs the client process to the debug window (visible in VS "output"-window)
				LogSeverity = LogSeverity.Warning
			};

			// register virtual "embedded://..." file protocol
			cefSettings.RegisterScheme(new CefCustomScheme
			{
				SchemeName = ResourceHandlerSchemeFactory.SCHEME_NAME,
				SchemeHandlerFactory = schemeHandlerFactory
			});

			// This path is a bit weird.
			// It is relative to the domain's base directory (AppDomain.CurrentDomain.BaseDirectory),
			// but separates by '\' on files with PlatformTarget x86 only
			// and by '/' with PlatformTarget x64.
			// The next line adapts the flawed construct in CefSettings.BrowserSubprocessPath.
			cefSettings.BrowserSubprocessPath = Path.Combine(AppDomain
				.CurrentDomain
				.SetupInformation
				.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", "CefSharp.BrowserSubprocess.exe");
			cefSettings.Locale = CultureInfo.CurrentCulture.Name;

			// hand over to the actual handler
			Cef.Initialize(cefSettings, false, new BrowserProcessHandler());
		}
	}
}
