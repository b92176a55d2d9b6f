/*
 * Event payload that carries one DiscoveredServices snapshot to event handlers; a null snapshot is
 * rejected with ArgumentNullException.
 */
using System;

namespace Evvovik.Tray.WinForms.Discovery {
    public class DiscovererDataUpdatedEventArgs : EventArgs {
        public DiscoveredServices Services { get; }

        public DiscovererDataUpdatedEventArgs(DiscoveredServices services) {
            Services = services ?? throw new ArgumentNullException(nameof(services));
        }
    }
}
