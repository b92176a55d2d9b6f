// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System.Collections.Generic;

namespace Evvovik.Registration
{
    /// <summary>
    /// The answer of a registration server: its endpoints and the registered services.
    /// </summary>
    public class ServiceList
    {
        public IEnumerable<IRegistrationServerEndpoint> RegistrationServerEndpoints { get; }

        public IEnumerable<RegisteredServiceDto> Services { get; }

        public ServiceList(List<RegistrationServerEndpoint> registrationServerEndpoints, List<RegisteredServiceDto> services)
        {
            RegistrationServerEndpoints = registrationServerEndpoints ?? new List<RegistrationServerEndpoint>();
            Services = services ?? new List<RegisteredServiceDto>();
        }
    }
}
