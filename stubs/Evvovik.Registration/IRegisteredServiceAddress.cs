// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
namespace Evvovik.Registration
{
    /// <summary>
    /// Where a service is reached.
    /// </summary>
    public interface IRegisteredServiceAddress
    {
        string IpAddress { get; }

        string NetworkAddress { get; }

        string HostName { get; }

        string ServerUrl { get; }

        string ApiLink { get; }

        string ConfigurationLink { get; }

        string MacAddress { get; }
    }
}
