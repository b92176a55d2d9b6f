// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Evvovik.Registration
{
    public class RegistrationServerEndpoint : IRegistrationServerEndpoint
    {
        public string Scheme { get; set; }

        public int Port { get; set; }

        public string ServiceName { get; set; }

        public string Fingerprint { get; set; }

        /// <summary>
        /// The addresses as the file writes them.
        /// </summary>
        public List<string> Addresses { get; set; } = new List<string>();

        IEnumerable<IPAddress> IRegistrationServerEndpoint.Addresses => Addresses.Select(IPAddress.Parse);
    }
}
