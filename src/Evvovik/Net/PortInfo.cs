/*
 * Holds how long a connection to a port on another machine may take: five seconds by default, or
 * any span the caller gives.
 */
using System;

namespace Evvovik.Net
{
    /// <summary>
    /// Information about ports on other machines.
    /// </summary>
    public class PortInfo : IPortInfo
    {
        public TimeSpan ConnectionTimeout { get; }

        /// <summary>
        /// Chains to the other constructor with TimeSpan.FromSeconds(5).
        /// </summary>
        public PortInfo()
            : this(TimeSpan.FromSeconds(5))
        {
        }

        public PortInfo(TimeSpan connectionTimeout)
        {
            // Stored unchecked, so zero or a negative span passes through as given.
            ConnectionTimeout = connectionTimeout;
        }
    }
}
