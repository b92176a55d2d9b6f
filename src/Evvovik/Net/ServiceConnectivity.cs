using System;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Net.Http;

namespace Evvovik.Net
{
    /// <summary>
    /// Checks whether a service answers on an address with an HTTP GET of its API link.
    /// </summary>
    public class ServiceConnectivity : IServiceConnectivity
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        private readonly IHttpClientFactory _httpClientFactory;

        public ServiceConnectivity(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        public async Task<bool> IsReachable(Uri apiLink, string serviceName, string fingerprint, CancellationToken token)
        {
            try
            {
                using (var client = _httpClientFactory.CreateClient())
                {
                    client.Timeout = Timeout;
                    using (var response = await client.GetAsync(apiLink, token).ConfigureAwait(false))
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception)
            {
                // Refused, timed out, cancelled or no valid answer: the service counts as unreachable.
                return false;
            }
        }
    }
}
