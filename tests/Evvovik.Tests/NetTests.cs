/*
 * Tests ServiceConnectivity and certificate pinning. IsReachable runs against a throwaway
 * HttpListener on a free loopback port, which answers one request with a chosen status, and
 * against a port where nothing listens. The shared connectivity object is built on a pinning
 * client factory with an empty pin; the plain http loopback calls involve no certificate. IsPinned
 * is checked against a self-signed certificate stored as Base64.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Net.Http.PublicKeys;
using Xunit;

namespace Evvovik.Tests
{
    public class NetTests
    {
        private static readonly IServiceConnectivity Connectivity
            = new ServiceConnectivity(new ServerCertificatePinningHttpClientFactory(string.Empty, () => new CertificateChainBuilder().Build()));

        [Theory]
        [InlineData(200, true)]
        [InlineData(500, false)]
        public async Task IsReachable_follows_the_answer_status(int status, bool reachable)
        {
            // FreePort only reports a port the system has just released; the listener then binds
            // it.
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The task answers exactly one request, and the test awaits it afterwards so a failure
            // inside the listener surfaces.
            var answer = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = status;
                context.Response.Close();
            });

            // A 200 answer counts as reachable and a 500 does not; the listener ignores the
            // service name and fingerprint arguments.
            Assert.Equal(reachable, await Connectivity.IsReachable(new Uri($"http://127.0.0.1:{port}/api/v2/"), "service", "fingerprint", CancellationToken.None));
            await answer;
        }

        [Fact]
        public async Task IsReachable_is_false_where_nothing_listens()
        {
            // A refused connection on an unused port must yield false, not throw.
            Assert.False(await Connectivity.IsReachable(new Uri($"http://127.0.0.1:{FreePort()}/api/v2/"), "service", "fingerprint", CancellationToken.None));
        }

        [Fact]
        public void Pinning_accepts_only_a_chain_with_the_pinned_key()
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(SelfSignedCertificate));
            // The pin is the Base64 form of the certificate's public key bytes, and IsPinned must
            // accept it. A pin with different bytes must be refused.
            var pin = Convert.ToBase64String(certificate.GetPublicKey());

            Assert.True(new ServerCertificatePinningHttpClientFactory(pin, () => new CertificateChainBuilder().Build()).IsPinned(certificate));
            Assert.False(new ServerCertificatePinningHttpClientFactory("b3RoZXI=", () => new CertificateChainBuilder().Build()).IsPinned(certificate));
        }

        private const string SelfSignedCertificate = "MIICBjCCAW+gAwIBAgIUQdMdcNhwLj2NIQhAR6tXmFLA0FkwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJbG9jYWxob3N0MCAXDTI2MTIxNDA2MDIyMVoYDzIxMjYxMTIwMDYwMjIxWjAUMRIwEAYDVQQDDAlsb2NhbGhvc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMjgtVZm+Ne/GKWyaJVrZPkEhWsCajLIWuV9AkY0McvfZNNviiUbXPqos6YiDL7IRtY8wIgUlRqwrZH0D6Dy8tLOuBo4t0oe4kdiXzv6sy34RPzaBda9CQWSi0S5OxOFml9i44cajQpqLu4a9kiSRUrvR/ZaSkSYbk33dd/9rUmlAgMBAAGjUzBRMB0GA1UdDgQWBBSnKGi2A6s160q8RxSZ4zTube5aYjAfBgNVHSMEGDAWgBSnKGi2A6s160q8RxSZ4zTube5aYjAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBADtBJ9OvxbCaNaGceQlNiL/qkUSjQty4nMnzVGmIQLr0BLdwK/sNbOv4yTLRCRNRVe5kFpiPEoqA3PBvIfaEC1KZriVXE9AxFa78SzSB7axR6d7kWQxUdo930+l+iiEzYmCR9o36b4Soqzetv5N22bGqKMH3xH202Ek94cb1+DIC";

        /// <summary>
        /// Binding port 0 makes the system pick a free loopback port. The method reads the number
        /// and releases the port for the caller.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
