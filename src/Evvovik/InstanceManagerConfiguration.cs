/*
 * Collects options and Autofac registrations, then builds the container that an InstanceManager
 * wraps. The Use* methods either record flags or register services at once. Create adds default
 * registrations according to those flags, raises BeforeCreate, and then builds. Autofac resolves a
 * service to its last registration, so anything a BeforeCreate handler registers takes precedence
 * over the defaults.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using Microsoft.Extensions.Logging;
using Evvovik.HardwareInfo;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Net.Http.PublicKeys;
using Evvovik.Threading;
using Evvovik.Web;
using Thinktecture.Net.NetworkInformation;
using Thinktecture.Net.NetworkInformation.Adapters;

namespace Evvovik
{
    public class InstanceManagerConfiguration : IInstanceManagerConfiguration
    {
        /// <summary>
        /// Set by UseLoggerFactory; while false, Create registers a default LoggerFactory.
        /// </summary>
        private bool _isLoggerFactoryRegistered;
        /// <summary>
        /// Starts true and is cleared by UsePublicKeyPinning, so Create does not add a second
        /// factory registration with an empty key.
        /// </summary>
        private bool _useDefaultHttpClientFactory;
        /// <summary>
        /// Null means the PortInfo registration gets no explicit TimeSpan constructor argument.
        /// </summary>
        private TimeSpan? _portInfoConnectionTimeout = null;

        public event EventHandler<InstanceManagerConfigurationEventArgs> BeforeCreate;

        public Dictionary<string, object> Items { get; }

        public ContainerBuilder ContainerBuilder { get; }

        public InstanceManagerConfiguration()
        {
            // Keys compare case-insensitively, so "Key" and "key" address the same entry.
            Items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            ContainerBuilder = new ContainerBuilder();

            // Logger<T> is a singleton per T and takes its ILoggerFactory from the container, so a
            // factory must be registered before resolution; Create guarantees one is.
            ContainerBuilder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>)).SingleInstance();
            // A plain ILogger resolves to a logger named default. No lifetime is set, so a new one
            // is created on each resolution.
            ContainerBuilder.Register(context => context.Resolve<ILoggerFactory>().CreateLogger("default"));

            _useDefaultHttpClientFactory = true;
            _isLoggerFactoryRegistered = false;
        }

        /// <summary>
        /// This overload exists only on the class, not on the interface. It encodes the
        /// certificate's public key bytes as Base64 and passes them to the string overload.
        /// </summary>
        public IInstanceManagerConfiguration UsePublicKeyPinning(X509Certificate2 certificate)
        {
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            return UsePublicKeyPinning(Convert.ToBase64String(certificate.GetPublicKey()));
        }

        public IInstanceManagerConfiguration UsePublicKeyPinning(string publicKey)
        {
            if (string.IsNullOrWhiteSpace(publicKey))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(publicKey));

            // The registration happens at once. Calling this twice leaves two registrations, and
            // IHttpClientFactory resolves to the last one.
            _useDefaultHttpClientFactory = false;
            RegisterHttpClientFactory(publicKey);

            return this;
        }

        private void RegisterHttpClientFactory(string publicKey)
        {
            // The factory receives the key string and a delegate that builds a fresh X509Chain
            // each time it is invoked, so calls never share a chain instance.
            ContainerBuilder.RegisterType<ServerCertificatePinningHttpClientFactory>()
                .WithParameter(new TypedParameter(typeof(string), publicKey))
                .WithParameter(new TypedParameter(typeof(Func<X509Chain>), new Func<X509Chain>(() => new CertificateChainBuilder().Build())))
                .As<IHttpClientFactory>()
                .SingleInstance();
        }

        public IInstanceManagerConfiguration UseLoggerFactory(ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
                throw new ArgumentNullException(nameof(loggerFactory));

            // This is registered as an external instance. The flag stops Create from registering
            // the default LoggerFactory after it, which would otherwise replace it.
            ContainerBuilder.RegisterInstance(loggerFactory).As<ILoggerFactory>();
            _isLoggerFactoryRegistered = true;
            return this;
        }

        public IInstanceManagerConfiguration UsePortInfoConnectionTimeout(TimeSpan timeout)
        {
            // Zero is accepted and only negative values are rejected. Calling again replaces the
            // stored value.
            if (timeout < TimeSpan.Zero)
                throw new ArgumentException("Timeout cannot be negative", nameof(timeout));

            _portInfoConnectionTimeout = timeout;

            return this;
        }

        public IInstanceManager Create()
        {
            // The defaults go in first, so registrations made by BeforeCreate handlers come later
            // and take precedence.
            RegisterDefaultDependencies();

            // Handlers receive this configuration and can still change ContainerBuilder or Items
            // before the build.
            BeforeCreate?.Invoke(this, new InstanceManagerConfigurationEventArgs(this));

            // Once Build runs, later changes to ContainerBuilder do not reach the returned
            // container.
            return new InstanceManager(ContainerBuilder.Build());
        }

        private void RegisterDefaultDependencies()
        {
            // This runs only when no pinning key was supplied; the factory then receives
            // string.Empty as its key argument.
            if (_useDefaultHttpClientFactory)
                RegisterHttpClientFactory(string.Empty);

            if (_isLoggerFactoryRegistered == false)
            {
                // This is skipped when UseLoggerFactory ran, because a registration made here
                // would override that instance.
                ContainerBuilder.Register(c => new LoggerFactory())
                    .As<ILoggerFactory>()
                    .SingleInstance();
            }

            // The registration is kept in a variable so the optional timeout parameter can be
            // attached to it afterwards.
            var portInfo = ContainerBuilder
                .RegisterType<PortInfo>()
                .As<IPortInfo>()
                .SingleInstance();

            // For example, after UsePortInfoConnectionTimeout(TimeSpan.FromSeconds(5)), the
            // TimeSpan constructor parameter of PortInfo receives 5 seconds. Without that call,
            // this registration supplies no TimeSpan.
            if (_portInfoConnectionTimeout != null)
                portInfo.WithParameter(new TypedParameter(typeof(TimeSpan), _portInfoConnectionTimeout.Value));

            // Each of these services is a single shared instance for the lifetime of the
            // container.
            ContainerBuilder.RegisterType<MimeTypeLookup>().As<IMimeTypeLookup>().SingleInstance();
            ContainerBuilder.RegisterType<Subnet>().As<ISubnet>().SingleInstance();
            ContainerBuilder.RegisterType<SocketFactory>().As<ISocketFactory>().SingleInstance();
            ContainerBuilder.RegisterType<ThreadingUtility>().As<IThreadingUtility>().SingleInstance();
            ContainerBuilder.RegisterType<PeriodicTaskFactory>().As<IPeriodicTaskFactory>().SingleInstance();
            ContainerBuilder.RegisterType<NetworkInterfaceInformation>().As<INetworkInterfaceInformation>().SingleInstance();
            ContainerBuilder.RegisterType<ServiceConnectivity>().As<IServiceConnectivity>().SingleInstance();
            ContainerBuilder.RegisterType<HardwareFingerprint>().As<IHardwareFingerprint>().SingleInstance();
        }

    }
}
