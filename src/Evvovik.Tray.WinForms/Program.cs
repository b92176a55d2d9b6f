/*
 * Entry point of the tray app. It initializes the embedded browser, registers every tray type as a
 * single instance in an Autofac container, and runs the message loop on the tray context until
 * that context exits. Browser shutdown sits in a finally block, so it runs even when
 * configuration, resolving or the loop throws.
 */
using System;
using System.Windows.Forms;

using Autofac;
using Microsoft.Extensions.Logging;

using Evvovik.Discovery;
using Evvovik.Logging;
using Evvovik.Registration;
using Evvovik.Tray.WinForms.CadCamAppConnector;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.CerecConnectCenter;
using Evvovik.Tray.WinForms.Configuration;
using Evvovik.Tray.WinForms.Discovery;
using Evvovik.Tray.WinForms.Forms;
using Evvovik.Tray.WinForms.Notifications;
using Evvovik.Tray.WinForms.Translations;

namespace Evvovik.Tray.WinForms
{
	internal static class Program
	{
		/// <summary>
		///   Starts the browser, builds the container and runs the tray application until it is exited.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Called before the try, so the finally calls Shutdown only after initialization has
			// returned.
			CefManager.InitializeChromiumEmbeddedFramework();
			try
			{
				var configuration = new InstanceManagerConfiguration();
				// Console logging, passed through the proxy with its option for non-Evvovik logs
				// set to Information.
				configuration.UseLoggerFactory(new LoggerFactoryProxy(
					LoggerFactory.Create(builder => builder.AddConsole()),
					new LoggerFactoryProxyOptions { NonEvvovikMaxLogLevel = LogLevel.Information }));
				RegisterTrayApplication(configuration.ContainerBuilder);

				// Disposing the container disposes the tray context (discovery cancelled, icon removed) and every form and client it made.
				using (var instanceManager = configuration.Create())
				{
					// Resolved only to create the client before the message loop starts. The
					// result is not kept, and the container owns and disposes it.
					instanceManager.Container.Resolve<CerecConnectClient>();
					// Blocks until the context calls ExitThread, either from the menu's Exit item
					// or from the page's CloseApplication.
					Application.Run(instanceManager.Container.Resolve<TrayApplicationContext>());
				}
			}
			finally
			{
				CefManager.Shutdown();
			}
		}

		/// <summary>
		/// Every registration is SingleInstance, so all consumers share one object. For example,
		/// the context subscribes to the same TrayApplicationInterface the tray page calls, so the
		/// page's events reach the context's handlers.
		/// </summary>
		internal static void RegisterTrayApplication(ContainerBuilder builder)
		{
			builder.RegisterType<ConfigurationService>().As<IConfigurationService>().SingleInstance();
			builder.RegisterType<TranslationService>().As<ITranslationService>().SingleInstance();
			builder.RegisterType<ServiceConsumer>().As<IServiceConsumer>().SingleInstance();
			builder.RegisterType<DiscoveryClient>().As<IDiscoveryClient>().SingleInstance();
			builder.RegisterType<Discoverer>().SingleInstance();
			builder.RegisterType<TrayApplicationInterface>().SingleInstance();
			builder.RegisterType<CompanionApplicationInterface>().SingleInstance();
			builder.RegisterType<ConnectAppsHost>().SingleInstance();
			builder.RegisterType<NotificationHandler>().SingleInstance();
			builder.RegisterType<CerecConnectClient>().SingleInstance();
			builder.RegisterType<TrayAppForm>().SingleInstance();
			builder.RegisterType<CompanionAppForm>().SingleInstance();
			builder.RegisterType<ConnectAppsForm>().SingleInstance();
			builder.RegisterType<TrayApplicationContext>().SingleInstance();
		}
	}
}
