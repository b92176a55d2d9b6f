// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System.Collections.Generic;
using System.Net;

namespace Evvovik.Registration
{
    public interface IRegistrationServerEndpoint
    {
        string Scheme { get; }

        int Port { get; }

        string ServiceName { get; }

        string Fingerprint { get; }

        IEnumerable<IPAddress> Addresses { get; }
    }
}
