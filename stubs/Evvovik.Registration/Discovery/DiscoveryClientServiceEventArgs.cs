// Stand-in for the discovery client library (not published): the registration server's announcements become changes of the registrations file.
using System;

namespace Evvovik.Discovery
{
    /// <summary>
    /// A service came up or went down.
    /// </summary>
    public class DiscoveryClientServiceEventArgs : EventArgs
    {
    }
}
