/*
 * Exercises the Discoverer against a real local HTTP listener and a scripted registration answer.
 * The constructor starts a listener on one free port that closes every request at once and starts
 * nothing on a second port. The Consumer then reports two registration servers and four services
 * spread over both ports. The Discoverer gets announcements that are never raised and a
 * configuration that hides Evvovik.Archive. Each test therefore starts discovery itself and can
 * tell reachable, unreachable, stopped and hidden services apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Discovery;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Net.Http.PublicKeys;
using Evvovik.Registration;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.Configuration;
using Evvovik.Tray.WinForms.Discovery;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evvovik.Tests
{
    public class DiscoveryTests : IDisposable
    {
        private readonly HttpListener _hub = new HttpListener();
        private readonly int _hubPort = NetTests.FreePort();
        private readonly int _silentPort = NetTests.FreePort();
        private readonly Consumer _consumer = new Consumer();
        private readonly Discoverer _discoverer;

        public DiscoveryTests()
        {
            _hub.Prefixes.Add($"http://127.0.0.1:{_hubPort}/");
            _hub.Start();
            // Each request is answered by closing its response, which sends the default 200 with
            // an empty body. The loop ends once Dispose closes the listener and the pending
            // GetContextAsync fails.
            Task.Run(async () =>
            {
                while (_hub.IsListening)
                    (await _hub.GetContextAsync()).Response.Close();
            });

            var connectivity = new ServiceConnectivity(new ServerCertificatePinningHttpClientFactory(string.Empty, () => new CertificateChainBuilder().Build()));
            _discoverer = new Discoverer(NullLogger<Discoverer>.Instance, new Announcements(), _consumer, connectivity, new Configuration());
            _consumer.Answer = () => new ServiceList(
                new List<RegistrationServerEndpoint>
                {
                    new RegistrationServerEndpoint { Scheme = "http", Port = _hubPort, Fingerprint = "hub", Addresses = { "127.0.0.1" } },
                    new RegistrationServerEndpoint { Scheme = "http", Port = _silentPort, Fingerprint = "gone", Addresses = { "127.0.0.1" } }
                },
                new List<RegisteredServiceDto>
                {
                    Registration("Evvovik.Hub", true, _hubPort),
                    Registration("Evvovik.Imaging", true, _silentPort),
                    Registration("Evvovik.Stopped", false, _hubPort),
                    Registration("Evvovik.Archive", true, _hubPort)
                });
        }

        /// <summary>
        /// DisplayName drops the first eight characters, the "Evvovik." prefix, so "Evvovik.Hub"
        /// becomes "Hub". Each registration's ApiLink points at the port it is given.
        /// </summary>
        private static RegisteredServiceDto Registration(string name, bool running, int port) => new RegisteredServiceDto
        {
            Name = name,
            DisplayName = name.Substring(8),
            Running = running,
            Addresses = { new Registration.RegisteredServiceAddress { IpAddress = "127.0.0.1", ApiLink = $"http://127.0.0.1:{port}/api/v2/" } }
        };

        [Fact]
        public async Task Discovery_reports_reachable_servers_and_services_less_the_hidden_ones()
        {
            DiscoveredServices updated = null;
            _discoverer.DataUpdated += (s, e) => updated = e.Services;

            var discovered = await _discoverer.GetServicesAsync(CancellationToken.None);

            Assert.Same(discovered, updated);
            // Only the endpoint whose port answers counts as a server; the one on the silent port
            // is left out. The expected configuration link matches the listening endpoint's
            // scheme, address and port.
            var server = Assert.Single(discovered.Servers);
            Assert.Equal(new Uri($"http://127.0.0.1:{_hubPort}/configuration"), server.ConfigurationLink);
            var services = discovered.Services.ToDictionary(s => s.Name);
            // Evvovik.Archive is running and reachable yet missing, because the configuration
            // hides it.
            Assert.Equal(new[] { "Evvovik.Hub", "Evvovik.Imaging", "Evvovik.Stopped" }, services.Keys.OrderBy(n => n));
            Assert.Equal($"http://127.0.0.1:{_hubPort}/api/v2/", services["Evvovik.Hub"].Address.ApiLink);
            // Evvovik.Stopped sits on the listening port, so its null address follows from not
            // running. Evvovik.Imaging's null address follows from its port not answering.
            Assert.Null(services["Evvovik.Imaging"].Address);
            Assert.Null(services["Evvovik.Stopped"].Address);
        }

        [Fact]
        public async Task Run_notifies_an_error_and_ends_when_cancelled()
        {
            _consumer.Answer = () => throw new InvalidOperationException("no registration server");
            var notified = new TaskCompletionSource<bool>();
            _discoverer.ErrorNotification += (s, e) => notified.TrySetResult(true);
            using var cancellation = new CancellationTokenSource();

            // Awaiting run fails the test if Run ends faulted or cancelled. Run therefore has to
            // report the consumer's exception through ErrorNotification and return normally once
            // the token is cancelled.
            var run = _discoverer.Run(cancellation.Token);
            await notified.Task;
            cancellation.Cancel();

            await run;
        }

        [Fact]
        public void Companion_interface_hands_the_page_the_discovered_services()
        {
            var companion = new CompanionApplicationInterface(_discoverer);
            // Before any discovery the companion answers with an empty Services list.
            // RefreshServices then runs one and returns the same JSON that GetServices gives
            // afterwards.
            Assert.Empty(JObject.Parse(companion.GetServices())["Services"]);

            var refreshed = JObject.Parse(companion.RefreshServices());
            var current = JObject.Parse(companion.GetServices());

            Assert.Equal(3, refreshed["Services"].Count());
            Assert.True(JToken.DeepEquals(refreshed, current));
            Assert.Equal($"http://127.0.0.1:{_hubPort}/api/v2/", (string)current["Services"].Single(s => (string)s["Name"] == "Evvovik.Hub")["Address"]["ApiLink"]);
        }

        [Fact]
        public async Task A_refresh_while_a_discovery_runs_answers_with_what_it_found()
        {
            var companion = new CompanionApplicationInterface(_discoverer);
            var answer = _consumer.Answer;
            var release = new ManualResetEventSlim();
            // The answer blocks until release is set, which holds the first discovery open. The
            // 500 ms delay lets RefreshServices start while that discovery is still waiting.
            _consumer.Answer = () => { release.Wait(); return answer(); };
            var running = _discoverer.GetServicesAsync(CancellationToken.None);

            var refresh = Task.Run(companion.RefreshServices);
            await Task.Delay(500);
            release.Set();

            Assert.Equal(3, JObject.Parse(await refresh)["Services"].Count());
            await running;
        }

        [Fact]
        public void Registrations_are_equal_by_name_and_fingerprint()
        {
            var comparer = new RegisteredServiceDtoEqualityComparer();
            var a = new RegisteredServiceDto { Name = "Evvovik.Hub", Fingerprint = "f", Version = "1" };
            var b = new RegisteredServiceDto { Name = "Evvovik.Hub", Fingerprint = "f", Version = "2" };

            Assert.True(comparer.Equals(a, b));
            Assert.Equal(comparer.GetHashCode(a), comparer.GetHashCode(b));
            // Names are compared case-sensitively and Version plays no part. A null equals only
            // another null, and two registrations without a name or fingerprint share a hash.
            Assert.False(comparer.Equals(a, new RegisteredServiceDto { Name = "evvovik.hub", Fingerprint = "f" }));
            Assert.False(comparer.Equals(a, null));
            Assert.True(comparer.Equals(null, null));
            Assert.Equal(comparer.GetHashCode(new RegisteredServiceDto()), comparer.GetHashCode(new RegisteredServiceDto()));
        }

        public void Dispose()
        {
            _hub.Close();
            _discoverer.Dispose();
        }

        private class Consumer : IServiceConsumer
        {
            public Func<ServiceList> Answer { get; set; }

            /// <summary>
            /// Task.Run turns an exception from Answer into a faulted task rather than a throw from
            /// ListServices. It also keeps a blocking Answer off the caller's thread.
            /// </summary>
            public Task<ServiceList> ListServices(CancellationToken cancellationToken = default) => Task.Run(Answer);
        }

        private class Configuration : IConfigurationService
        {
            /// <summary>
            /// Evvovik.Legacy matches no registration, so only Evvovik.Archive is actually hidden.
            /// </summary>
            public IEnumerable<string> ServicesToHide { get; } = new[] { "Evvovik.Archive", "Evvovik.Legacy" };
        }

        private class Announcements : IDiscoveryClient
        {
#pragma warning disable CS0067
            /// <summary>
            /// None of these events is ever raised, so no announcement starts a discovery during a
            /// test.
            /// </summary>
            public event EventHandler<DiscoveryClientEventArgs> ServerStarted;
            public event EventHandler<DiscoveryClientEventArgs> ServerShutdown;
            public event EventHandler<DiscoveryClientServiceEventArgs> ServiceUp;
            public event EventHandler<DiscoveryClientServiceEventArgs> ServiceDown;
#pragma warning restore CS0067
        }
    }
}
