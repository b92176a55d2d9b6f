using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Net
{
    /// <summary>
    /// Checks whether a service answers on an address.
    /// </summary>
    public interface IServiceConnectivity
    {
        /// <summary>
        /// True when a GET of <paramref name="apiLink"/> succeeds; false, never an exception, when it fails.
        /// </summary>
        Task<bool> IsReachable(Uri apiLink, string serviceName, string fingerprint, CancellationToken token);
    }
}
