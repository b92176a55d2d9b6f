// Stand-in for the discovery client library (not published): the registration server's announcements become changes of the registrations file.
using System;

namespace Evvovik.Discovery
{
    /// <summary>
    /// Announcements of registration servers and services.
    /// </summary>
    public interface IDiscoveryClient
    {
        event EventHandler<DiscoveryClientEventArgs> ServerStarted;

        event EventHandler<DiscoveryClientEventArgs> ServerShutdown;

        event EventHandler<DiscoveryClientServiceEventArgs> ServiceUp;

        event EventHandler<DiscoveryClientServiceEventArgs> ServiceDown;
    }
}
