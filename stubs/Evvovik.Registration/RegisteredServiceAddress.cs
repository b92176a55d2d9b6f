// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
namespace Evvovik.Registration
{
    public class RegisteredServiceAddress : IRegisteredServiceAddress
    {
        public string IpAddress { get; set; }

        public string NetworkAddress { get; set; }

        public string HostName { get; set; }

        public string ServerUrl { get; set; }

        public string ApiLink { get; set; }

        public string ConfigurationLink { get; set; }

        public string MacAddress { get; set; }
    }
}
