/*
 * Sends a start notification over a local named pipe and retries from a timer until it gets
 * through. The timer first fires one minute after construction and then every minute. Each tick
 * makes one attempt and disposes the timer once a call succeeds or the attempt limit is reached.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Extensions.Logging;

using Evvovik.Tray.WinForms.Translations;

namespace Evvovik.Tray.WinForms.CerecConnectCenter
{
	public class CerecConnectClient : IDisposable
	{
		private const int _MAX_COUNT = 10;

		private readonly ILogger<CerecConnectClient> _logger;
		private readonly ITranslationService _translationService;
		private System.Threading.Timer? _timer;
		private int _tries = 1;

		/// <summary>
		/// Creates a new instance of <see cref="CerecConnectClient"/>.
		/// </summary>
		/// <param name="logger">The <see cref="ILogger{CerecConnectClient}"/> to use for logging.</param>
		/// <param name="translationService">A <see cref="ITranslationService"/>.</param>
		public CerecConnectClient(ILogger<CerecConnectClient> logger, ITranslationService translationService)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_translationService = translationService ?? throw new ArgumentNullException(nameof(translationService));
			_timer = new(Tick, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
		}

		private void Tick(object? state)
		{
			// The old value is compared before the increment. Ticks that see 1 through 9 send, and
			// the tenth tick sees 10 and stops, so at most nine attempts are made.
			if (_tries++ >= _MAX_COUNT)
			{
				StopTimer();
				return;
			}

			if (SendStartedMessage())
			{
				StopTimer();
			}
		}

		private void StopTimer()
		{
			_timer?.Dispose();
			_timer = null;
		}

		/// <summary>
		/// Returns true only when both the remote call and Close complete. A missing endpoint
		/// returns false silently, and any other error is logged and returns false. Either way the
		/// timer keeps running and the next tick tries again.
		/// </summary>
		private bool SendStartedMessage()
		{
			ChannelFactory<IConnectCenterNotificationController>? factory = null;
			try
			{
				Uri endpointUri = new Uri("net.pipe://localhost/EvvovikConnectCenterAutoUpdateEventManager");
				factory =
					new ChannelFactory<IConnectCenterNotificationController>(new NetNamedPipeBinding(),
						new EndpointAddress(endpointUri));
				IConnectCenterNotificationController proxy = factory.CreateChannel();
				proxy.NovaApplicationStarted("HubControlCenter", Application.ProductVersion, AppDomain.CurrentDomain.BaseDirectory, _translationService.Culture.Name, "{}");
				factory.Close();
			}
			catch (EndpointNotFoundException)
			{
				return false;
			}
			catch (Exception ex)
			{
				_logger.LogError(new EventId(1), ex, "Error while sending update search notification.");
				return false;
			}
			finally
			{
				// A closed factory is left as it is; one that failed is aborted with its channel.
				factory?.Abort();
			}
			return true;
		}

		public void Dispose()
		{
			// Disposing the timer stops further ticks but does not wait for a tick that is already
			// running.
			_timer?.Dispose();
		}
	}
}
