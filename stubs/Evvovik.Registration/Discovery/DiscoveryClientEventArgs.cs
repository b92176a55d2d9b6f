// Stand-in for the discovery client library (not published): the registration server's announcements become changes of the registrations file.
using System;

namespace Evvovik.Discovery
{
    /// <summary>
    /// A registration server started or shut down.
    /// </summary>
    public class DiscoveryClientEventArgs : EventArgs
    {
    }
}
