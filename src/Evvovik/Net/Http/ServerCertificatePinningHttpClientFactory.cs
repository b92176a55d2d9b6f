using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace Evvovik.Net.Http
{
    /// <summary>
    /// Creates HTTP clients that accept a server certificate only when its chain holds the pinned
    /// public key; with an empty key the ordinary certificate validation applies.
    /// </summary>
    public class ServerCertificatePinningHttpClientFactory : IHttpClientFactory
    {
        private readonly string _publicKey;
        private readonly Func<X509Chain> _chainFactory;

        public ServerCertificatePinningHttpClientFactory(string publicKey, Func<X509Chain> chainFactory)
        {
            _publicKey = publicKey ?? throw new ArgumentNullException(nameof(publicKey));
            _chainFactory = chainFactory ?? throw new ArgumentNullException(nameof(chainFactory));
        }

        public HttpClient CreateClient()
        {
            var handler = new HttpClientHandler();
            if (_publicKey.Length > 0)
                handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => IsPinned(certificate);

            return new HttpClient(handler, true);
        }

        /// <summary>
        /// True when the chain built for the certificate holds a certificate with the pinned public key.
        /// </summary>
        public bool IsPinned(X509Certificate2 certificate)
        {
            using (var chain = _chainFactory())
            {
                chain.Build(certificate);
                return chain.ChainElements.Cast<X509ChainElement>()
                    .Any(element => Convert.ToBase64String(element.Certificate.GetPublicKey()) == _publicKey);
            }
        }
    }
}
