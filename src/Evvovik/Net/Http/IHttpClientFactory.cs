using System.Net.Http;

namespace Evvovik.Net.Http
{
    /// <summary>
    /// Creates HTTP clients; the caller disposes them.
    /// </summary>
    public interface IHttpClientFactory
    {
        HttpClient CreateClient();
    }
}
