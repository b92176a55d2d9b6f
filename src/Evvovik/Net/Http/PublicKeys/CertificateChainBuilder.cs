using System.Security.Cryptography.X509Certificates;

namespace Evvovik.Net.Http.PublicKeys
{
    /// <summary>
    /// Builds the chain in which a pinned public key is looked for; the pin, not a trusted root,
    /// decides, so unknown authorities and missing revocation data are allowed.
    /// </summary>
    public class CertificateChainBuilder
    {
        public X509Chain Build()
        {
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            return chain;
        }
    }
}
