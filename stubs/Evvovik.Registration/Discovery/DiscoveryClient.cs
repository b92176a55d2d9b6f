// Stand-in for the discovery client library (not published): the registration server's announcements become changes of the registrations file.
using System;
using System.IO;
using Evvovik.Registration;

namespace Evvovik.Discovery
{
    /// <summary>
    /// Watches the registrations file and raises ServiceUp when it changes.
    /// </summary>
    public class DiscoveryClient : IDiscoveryClient, IDisposable
    {
        private readonly FileSystemWatcher _watcher;

        public event EventHandler<DiscoveryClientEventArgs> ServerStarted;

        public event EventHandler<DiscoveryClientEventArgs> ServerShutdown;

        public event EventHandler<DiscoveryClientServiceEventArgs> ServiceUp;

        public event EventHandler<DiscoveryClientServiceEventArgs> ServiceDown;

        public DiscoveryClient()
        {
            var path = ServiceConsumer.RegistrationFilePath;
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size
            };
            _watcher.Changed += OnRegistrationsChanged;
            _watcher.Created += OnRegistrationsChanged;
            _watcher.Renamed += OnRegistrationsChanged;
            _watcher.EnableRaisingEvents = true;
        }

        private void OnRegistrationsChanged(object sender, FileSystemEventArgs e)
        {
            ServiceUp?.Invoke(this, new DiscoveryClientServiceEventArgs());
        }

        public void Dispose()
        {
            _watcher.Dispose();
        }
    }
}
