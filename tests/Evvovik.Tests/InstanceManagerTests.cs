/*
 * Tests how InstanceManagerConfiguration builds an Autofac container. Create with no options must
 * resolve each default service. The Use methods and the BeforeCreate event change registrations
 * before the build, and invalid option values are rejected when the Use call is made. A lifetime
 * scope taken from the manager disposes what it resolved. Each test disposes its manager with
 * using.
 */
using System;
using Autofac;
using Evvovik.HardwareInfo;
using Evvovik.Logging;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Threading;
using Evvovik.Web;
using Microsoft.Extensions.Logging;
using Thinktecture.Net.NetworkInformation;
using Xunit;

namespace Evvovik.Tests
{
    public class InstanceManagerTests
    {
        [Fact]
        public void Create_resolves_every_default()
        {
            using var manager = new InstanceManagerConfiguration().Create();
            var container = manager.Container;

            // Every type listed must resolve to non-null from a bare configuration, including both
            // the generic logger for this class and the non-generic ILogger.
            foreach (var type in new[] { typeof(IHttpClientFactory), typeof(ILoggerFactory), typeof(IPortInfo), typeof(IMimeTypeLookup), typeof(ISubnet),
                typeof(ISocketFactory), typeof(IThreadingUtility), typeof(IPeriodicTaskFactory), typeof(INetworkInterfaceInformation),
                typeof(IServiceConnectivity), typeof(IHardwareFingerprint), typeof(ILogger<InstanceManagerTests>), typeof(ILogger) })
                Assert.NotNull(container.Resolve(type));

            // Without UsePortInfoConnectionTimeout, the port checker uses a 5-second timeout.
            Assert.Equal(TimeSpan.FromSeconds(5), container.Resolve<IPortInfo>().ConnectionTimeout);
        }

        [Fact]
        public void Use_options_reach_the_container()
        {
            var loggerFactory = new LoggerFactoryProxy(new LoggerFactory(), new LoggerFactoryProxyOptions());
            var configuration = new InstanceManagerConfiguration();
            // The Use methods return the configuration, so calls chain; what they set shows up in
            // the container built by Create.
            configuration.UseLoggerFactory(loggerFactory).UsePortInfoConnectionTimeout(TimeSpan.FromSeconds(2));

            using var manager = configuration.Create();

            // Same reference: the supplied factory is registered as it is, not wrapped again.
            Assert.Same(loggerFactory, manager.Container.Resolve<ILoggerFactory>());
            Assert.Equal(TimeSpan.FromSeconds(2), manager.Container.Resolve<IPortInfo>().ConnectionTimeout);
        }

        [Fact]
        public void BeforeCreate_can_register_and_Items_ignore_case()
        {
            var configuration = new InstanceManagerConfiguration();
            // The value is stored under "Key" but read as "key" inside the handler, so the lookup
            // must ignore case.
            configuration.Items["Key"] = "value";
            // The handler receives the configuration while its ContainerBuilder still accepts
            // registrations, so this string resolves from the built container.
            configuration.BeforeCreate += (s, e) => e.Configuration.ContainerBuilder.RegisterInstance((string)e.Configuration.Items["key"]);

            using var manager = configuration.Create();

            Assert.Equal("value", manager.Container.Resolve<string>());
        }

        [Fact]
        public void Use_options_reject_invalid_values()
        {
            var configuration = new InstanceManagerConfiguration();

            // A negative timeout, a whitespace-only pin and a null logger factory are each
            // rejected by the Use call itself, before any Create.
            Assert.Throws<ArgumentException>(() => configuration.UsePortInfoConnectionTimeout(TimeSpan.FromSeconds(-1)));
            Assert.Throws<ArgumentException>(() => configuration.UsePublicKeyPinning(" "));
            Assert.Throws<ArgumentNullException>(() => configuration.UseLoggerFactory(null));
        }

        [Fact]
        public void Public_key_pinning_replaces_the_default_factory()
        {
            var configuration = new InstanceManagerConfiguration();
            // Any non-blank pin is enough here; the test checks only the type of the registered
            // factory.
            configuration.UsePublicKeyPinning("a2V5");

            using var manager = configuration.Create();

            Assert.IsType<ServerCertificatePinningHttpClientFactory>(manager.Container.Resolve<IHttpClientFactory>());
        }

        [Fact]
        public void A_lifetime_scope_disposes_what_it_made()
        {
            var configuration = new InstanceManagerConfiguration();
            // Registered per lifetime scope, so the instance belongs to the scope that resolved
            // it.
            configuration.ContainerBuilder.RegisterType<Disposable>().InstancePerLifetimeScope();
            using var manager = configuration.Create();

            Disposable made;
            // Leaving the block disposes the scope wrapper, which must dispose the scoped instance
            // while the root container stays alive.
            using (var scope = manager.BeginLifetimeScope())
                made = scope.Scope.Resolve<Disposable>();

            Assert.True(made.IsDisposed);
        }

        /// <summary>
        /// Records its own disposal so the test can check it after the scope ends.
        /// </summary>
        private class Disposable : IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }
    }
}
