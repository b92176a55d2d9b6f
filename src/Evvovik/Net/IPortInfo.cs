using System;

namespace Evvovik.Net
{
    /// <summary>
    /// Information about ports on other machines.
    /// </summary>
    public interface IPortInfo
    {
        /// <summary>
        /// How long a connection to a port may take.
        /// </summary>
        TimeSpan ConnectionTimeout { get; }
    }
}
