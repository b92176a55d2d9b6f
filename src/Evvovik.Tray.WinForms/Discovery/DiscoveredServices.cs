/*
 * Holds the server and service lists from one discovery pass; both properties are get-only, and
 * the constructor throws ArgumentNullException if either list is null.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Tray.WinForms.Discovery {
    public class DiscoveredServices {
        public IList<IServer> Servers { get; }
        public IList<IService> Services { get; }

        public DiscoveredServices(IList<IServer> servers, IList<IService> services) {
            Servers = servers ?? throw new ArgumentNullException(nameof(servers));
            Services = services ?? throw new ArgumentNullException(nameof(services));
        }
    }
}
