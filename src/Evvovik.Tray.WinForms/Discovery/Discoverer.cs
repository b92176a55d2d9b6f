/*
 * Builds the current list of registration servers and services, and raises DataUpdated with each
 * result. A pass lists the registered entries and probes every server endpoint and running service
 * on all its IPv4 addresses at once, keeping the first address that answers. Then it drops
 * services hidden by configuration. Passes come from the one-minute Run loop, from
 * GetServicesAsync or DiscoverServicesAsync, and from each discovery-client event. The single-slot
 * semaphore makes these passes run one after another, never overlapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Evvovik.Discovery;
using Evvovik.Net;
using Evvovik.Registration;
using Evvovik.Tray.WinForms.Configuration;

namespace Evvovik.Tray.WinForms.Discovery
{
	public class Discoverer : IDisposable
	{
		private readonly IServiceConsumer _serviceConsumer;
		private readonly ILogger<Discoverer> _logger;
		private readonly IDiscoveryClient _discoveryClient;
		private readonly IServiceConnectivity _serviceConnectivity;
		private readonly IConfigurationService _configurationService;
		/// <summary>
		/// Has one slot, so only one discovery pass runs at a time and later callers queue in
		/// WaitAsync. Each queued caller then runs its own full pass.
		/// </summary>
		private readonly SemaphoreSlim _lock;

		/// <summary>
		/// Raised only by the Run loop when a pass throws. The other entry points pass exceptions
		/// to their caller or swallow them.
		/// </summary>
		public event EventHandler<EventArgs> ErrorNotification;
		/// <summary>
		/// Raised on the thread that finished the pass, while the semaphore is still held and
		/// before the result is returned.
		/// </summary>
		public event EventHandler<DiscovererDataUpdatedEventArgs> DataUpdated;

		/// <summary>
		///   Creates a new instance of the Discoverer.
		/// </summary>
		/// <param name="logger">The instance of the <see cref="ILogger{Discoverer}" /> used for logging within the Discoverer class</param>
		/// <param name="discoveryClient"></param>
		/// <param name="serviceConsumer"></param>
		/// <param name="serviceConnectivity"></param>
		/// <param name="configurationService"></param>
		public Discoverer(ILogger<Discoverer> logger, IDiscoveryClient discoveryClient, IServiceConsumer serviceConsumer,
			IServiceConnectivity serviceConnectivity, IConfigurationService configurationService)
		{
			_serviceConsumer = serviceConsumer ?? throw new ArgumentNullException(nameof(serviceConsumer));
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_discoveryClient = discoveryClient ?? throw new ArgumentNullException(nameof(discoveryClient));
			_serviceConnectivity = serviceConnectivity ?? throw new ArgumentNullException(nameof(serviceConnectivity));
			_configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));

			_lock = new SemaphoreSlim(1);

			// Every discovery-client event, whatever its payload, leads to a complete new pass
			// rather than an edit of the last list.
			_discoveryClient.ServerShutdown += OnDiscoveryClientServerShutdown;
			_discoveryClient.ServerStarted += OnDiscoveryClientServerStarted;
			_discoveryClient.ServiceUp += OnDiscoveryClientServiceUp;
			_discoveryClient.ServiceDown += OnDiscoveryClientServiceDown;

			_logger.LogTrace($"New instance of {nameof(Discoverer)} created");
		}

		/// <summary>
		///   Wait-Loop for starting the discovery for services.
		/// </summary>
		/// <param name="token">Task that represents that state of the loop.</param>
		public async Task Run(CancellationToken token)
		{
			try
			{
				while (!token.IsCancellationRequested)
				{
					_logger.LogDebug("Starting discovery...");

					// A cancellation that arrives during a pass is an Exception too, so it is
					// logged here and raises ErrorNotification. The Delay below then throws at
					// once and ends the loop.
					try
					{
						await DiscoverAsync(token).ConfigureAwait(false);
					}
					catch (Exception e)
					{
						_logger.LogError(e, "Error while discovering services {errorMessage}", e.Message);
						OnErrorNotification();
					}

					// Waiting on the token makes cancellation end the loop through
					// OperationCanceledException. The minute is counted from the end of each pass.
					await Task.Delay(TimeSpan.FromMinutes(1), token).ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException e)
			{
				_logger.LogWarning(e, "Discovering has been cancelled.");
			}
		}

		/// <summary>
		///   Execute a discovery to get the current list of available Evvovik services.
		/// </summary>
		/// <param name="token"></param>
		public Task<DiscoveredServices> GetServicesAsync(CancellationToken token)
		{
			// The task is returned as is, so cancellation and discovery errors reach the caller.
			return DiscoverAsync(token);
		}

		/// <summary>
		///   Execute a discovery to get the current list of available Evvovik services.
		/// </summary>
		/// <param name="token"></param>
		public async Task DiscoverServicesAsync(CancellationToken token)
		{
			try
			{
				await DiscoverAsync(token).ConfigureAwait(false);
			}
			catch (ObjectDisposedException ode)
			{
				// Multicast client can throw an ObjectDisposedException in v2.0.1
				_logger.LogDebug(ode, "Multicast client can throw an ObjectDisposedException in v2.0.1");
			}
		}

		private async Task<DiscoveredServices> DiscoverAsync(CancellationToken token)
		{
			_logger.LogDebug($"{nameof(Discoverer)}.{nameof(DiscoverAsync)} called");

			// WaitAsync sits outside the try, so a caller cancelled while queued never holds the
			// slot and never releases it.
			await _lock.WaitAsync(token).ConfigureAwait(false);
			try
			{
				var servicesData = await _serviceConsumer.ListServices(cancellationToken: token)
					.ConfigureAwait(false);

				// Both validations start before either is awaited, so server probes and service
				// probes run concurrently.
				var serversTask = ValidateRegistrationServerEndpoints(servicesData.RegistrationServerEndpoints, token)
					.ConfigureAwait(false);
				var servicesTask = ValidateServices(servicesData.Services, token)
					.ConfigureAwait(false);

				var servers = await serversTask;
				var services = await servicesTask;

				var discoveredServices = new DiscoveredServices(servers, services);
				OnServicesDiscovered(discoveredServices);
				return discoveredServices;
			}
			finally
			{
				_lock.Release();
			}
		}

		private void OnServicesDiscovered(DiscoveredServices services)
		{
			_logger.LogDebug($"{nameof(Discoverer)}.{nameof(OnServicesDiscovered)} called");
			DataUpdated?.Invoke(this, new DiscovererDataUpdatedEventArgs(services));
		}

		private async Task<IList<IServer>> ValidateRegistrationServerEndpoints(IEnumerable<IRegistrationServerEndpoint> srsEndpoints, CancellationToken token)
		{
			_logger.LogDebug($"{nameof(Discoverer)}.{nameof(ValidateRegistrationServerEndpoints)} called");

			// Starts one probe task per endpoint at the same time. An endpoint with no answering
			// address yields null and is removed below, so three endpoints with one unreachable
			// give two servers.
			var servers = await Task.WhenAll(srsEndpoints.Select<IRegistrationServerEndpoint, Task<IServer>>(async server =>
					{
						var addr = await FindFirstAccessibleAddress(server.Scheme, server.Port, server.ServiceName, server.Fingerprint, server.Addresses, token);
						if (addr == null)
						{
							return null;
						}

						return new Server(addr, server.Fingerprint, server.Port, server.Scheme);
					}))
				.ConfigureAwait(false);

			return servers.Where(s => s != null).ToList();
		}

		private async Task<IList<IService>> ValidateServices(IEnumerable<RegisteredServiceDto> services, CancellationToken token)
		{
			_logger.LogDebug($"{nameof(Discoverer)}.{nameof(ValidateServices)} called");

			var validatedServices = await Task.WhenAll(services
					.Select<RegisteredServiceDto, Task<IService>>(async service =>
					{
						// Stopped services are kept without being probed. Running services that
						// answer on no address are kept as well, so both kinds carry a null
						// address.
						if (!service.Running)
						{
							return new Service(service, null);
						}
						else
						{
							var addr = await FindFirstAccessibleAddress(service.Name, service.Fingerprint, service.Addresses, token)
								.ConfigureAwait(false);

							if (addr == null)
							{
								return new Service(service, null);
							}

							return new Service(service, new RegisteredServiceAddress(addr));
						}
					})
					.ToList()
					)
				.ConfigureAwait(false);

			// Matching uses the default string comparison on Name, so it is case-sensitive. With
			// ServicesToHide "A; B", a service named "A" is dropped but one named "a" stays.
			return validatedServices
				.Where(s => s != null && !_configurationService.ServicesToHide.Contains(s.Name))
				.ToList();
		}

		private async Task<IPAddress> FindFirstAccessibleAddress(string scheme, int port, string serviceName, string fingerprint, IEnumerable<IPAddress> ipAddresses, CancellationToken globalToken)
		{
			IPAddress address = null;
			using (var cts = new CancellationTokenSource())
			using (globalToken.Register(() => cts.Cancel()))
			{
				var token = cts.Token;
				ipAddresses
					.Where(i => i.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
					.Select(a =>
					{
						var uriBuilder = new UriBuilder
						{
							Scheme = scheme,
							Port = port,
							Path = "api/v2/",
							Host = a.ToString()
						};

						return Observable.FromAsync(_ => IsServiceAddressReachableAsync(uriBuilder.Uri.ToString(), serviceName, fingerprint, token))
							.Select(isReachable =>
							{
								if (!isReachable)
								{
									return null;
								}

								return a;
							});
					})
					.Merge()
					.Where(uri => uri != null)
					.FirstOrDefaultAsync()
					.Subscribe(uri =>
					{
						address = uri;
						if (!cts.IsCancellationRequested)
						{
							cts.Cancel();
						}
					}, token);

				// Blocks a pool thread until cts is cancelled, either by a result or through the
				// registration on globalToken. If globalToken is already cancelled before the task
				// starts, the await throws. A later cancellation just returns whatever address was
				// found, possibly null.
				await Task.Run(() => token.WaitHandle.WaitOne(), globalToken).ConfigureAwait(false);
				cts.Cancel();
			}

			return address;
		}

		private async Task<Evvovik.Registration.RegisteredServiceAddress> FindFirstAccessibleAddress(string serviceName, string fingerprint, IEnumerable<Evvovik.Registration.RegisteredServiceAddress> addresses, CancellationToken globalToken)
		{
			var sw = Stopwatch.StartNew();

			Evvovik.Registration.RegisteredServiceAddress address = null;
			using (var cts = new CancellationTokenSource())
			using (globalToken.Register(() => cts.Cancel()))
			{
				var token = cts.Token;
				// Works like the IPv4 overload above, but probes each registration record's own
				// ApiLink. It returns the whole record, whose fields are copied into the local
				// address model by the caller.
				addresses
					.Where(a => IPAddress.Parse(a.IpAddress).AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
					.Select(a =>
					{
						return Observable.FromAsync(_ => IsServiceAddressReachableAsync(a.ApiLink, serviceName, fingerprint, token))
							.Select(isReachable =>
							{
								if (!isReachable)
								{
									return null;
								}

								return a;
							});
					})
					.Merge()
					.Where(uri => uri is not null)
					.FirstOrDefaultAsync()
					.Subscribe(uri =>
					{
						address = uri;
						if (!cts.IsCancellationRequested)
						{
							cts.Cancel();
						}
					}, token);

				await Task.Run(() => token.WaitHandle.WaitOne(), globalToken).ConfigureAwait(false);
				cts.Cancel();
			}

			sw.Stop();
			// The elapsed time is logged even when no address answered, in which case address is
			// null.
			_logger?.LogDebug("Determination of accessable IP took {Time}. Service name: {ServiceName}, Url: {Url}",
				sw.Elapsed, serviceName, address);

			return address;
		}

		private Task<bool> IsServiceAddressReachableAsync(string serviceApiLink, string serviceName, string fingerprint, CancellationToken token)
		{
			// A blank link counts as unreachable and makes no call.
			if (string.IsNullOrWhiteSpace(serviceApiLink))
			{
				return Task.FromResult(false);
			}

			try
			{
				return _serviceConnectivity.IsReachable(new Uri(serviceApiLink), serviceName, fingerprint, token);
			}
			catch (Exception e)
			{
				_logger?.LogError(e, "Error during checking reachability of a service. Address: {Address}; Service name: {ServiceName}",
					serviceApiLink, serviceName);
				return Task.FromResult(false);
			}
		}

		/// <summary>
		///   EventHandler for events about new available services.
		/// </summary>
		private void OnDiscoveryClientServiceUp(object sender, DiscoveryClientServiceEventArgs e)
		{
			_logger?.LogDebug($"{nameof(Discoverer)}.{nameof(OnDiscoveryClientServiceUp)} called");
			// Runs the pass in the background with CancellationToken.None, so it cannot be
			// cancelled and waits behind any pass already holding the semaphore. The three
			// handlers below do the same.
			Task.Run(() => DiscoverServicesAsync(CancellationToken.None));
		}

		/// <summary>
		///   EventHandler for events about no longer available services.
		/// </summary>
		private void OnDiscoveryClientServiceDown(object sender, DiscoveryClientServiceEventArgs e)
		{
			_logger?.LogDebug($"{nameof(Discoverer)}.{nameof(OnDiscoveryClientServiceDown)} called");
			Task.Run(() => DiscoverServicesAsync(CancellationToken.None));
		}

		/// <summary>
		///   EventHandler for detecting the start of an RegistrationServer.
		/// </summary>
		private void OnDiscoveryClientServerStarted(object sender, DiscoveryClientEventArgs e)
		{
			_logger?.LogDebug($"{nameof(Discoverer)}.{nameof(OnDiscoveryClientServerStarted)} called");
			Task.Run(() => DiscoverServicesAsync(CancellationToken.None));
		}

		/// <summary>
		///   EventHandler for detecting the shutdown of an RegistrationServer.
		/// </summary>
		private void OnDiscoveryClientServerShutdown(object sender, DiscoveryClientEventArgs e)
		{
			_logger?.LogDebug($"{nameof(Discoverer)}.{nameof(OnDiscoveryClientServerShutdown)} called");
			Task.Run(() => DiscoverServicesAsync(CancellationToken.None));
		}

		/// <summary>
		/// Raises the <see cref="ErrorNotification"/> event.
		/// </summary>
		protected virtual void OnErrorNotification()
		{
			ErrorNotification?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Only detaches the handlers attached in the constructor. The Run loop stops only
			// through its own token.
			_discoveryClient.ServerShutdown -= OnDiscoveryClientServerShutdown;
			_discoveryClient.ServerStarted -= OnDiscoveryClientServerStarted;
			_discoveryClient.ServiceUp -= OnDiscoveryClientServiceUp;
			_discoveryClient.ServiceDown -= OnDiscoveryClientServiceDown;
		}
	}
}
